namespace Engine
{
    /// <summary>
    /// Holds reel ReelIndex at stop ReelPosition for respins. It has no target, so it applies to
    /// every machine.
    /// </summary>
    public class LockedReelBuff : Buff
    {
        public LockedReelBuff(int reelIndex, int reelPosition, int turns)
        {
            Active = true;
            ReelIndex = reelIndex;
            ReelPosition = reelPosition;
            TurnsRemaining = turns;
            TotalTurns = turns;
        }

        public int ReelIndex { get; set; }
        public int ReelPosition { get; set; }
        public int TurnsRemaining { get; set; }
        public int TotalTurns { get; set; }
        public bool IsForcedLocked { get; set; }
    }
}
