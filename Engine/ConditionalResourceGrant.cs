namespace Engine
{
    /// <summary>
    /// Grants ResultResource on the spin that brings SourceResource to exactly its count. With
    /// Scaling the grant is scaled by the bet like a payout.
    /// </summary>
    public class ConditionalResourceGrant : ResourceTrade
    {
        public ConditionalResourceGrant()
        {
        }

        public bool Scaling { get; set; }
    }
}
