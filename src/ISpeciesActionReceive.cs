using Gravity.Farm;

/// <summary>
/// Receives the care actions dropped on a species.
/// </summary>
public interface ISpeciesActionReceive
{
    void NotifyAction(SpeciesAction action);
}
