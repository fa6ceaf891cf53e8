namespace Gravity.Farm
{
    /// <summary>
    /// Element of the language tables in ConfigContainer; nothing reads its columns yet.
    /// </summary>
    public class TranslationKey
    {
    }
}
