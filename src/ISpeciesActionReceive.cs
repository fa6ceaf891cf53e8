/// <summary>
/// Marks what the care actions are dropped on.
/// </summary>
public interface ISpeciesActionReceive
{
}
