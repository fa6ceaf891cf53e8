/*
 * Diff edit kinds that mark text as removed, added or kept unchanged.
 */
namespace DiffMatchPatch
{
    public enum Operation
    {
        DELETE = 0,
        INSERT = 1,
        EQUAL = 2,
    }
}
