namespace Engine
{
    /// <summary>
    /// Base of the anticipations judged from the landed cells: along one payline, or for
    /// scatters across the grid.
    /// </summary>
    public abstract class IndividualLineAnticipation : Anticipation
    {
    }
}
