namespace Engine
{
    /// <summary>
    /// One symbol of a machine, as read from the Symbols sheet. Grids and payouts hold shared
    /// instances, so symbols may be compared by reference.
    /// </summary>
    public class Symbol
    {
        public Symbol()
        {
        }

        public string Name { get; set; }
        public string Type { get; set; }
        public string ArtAsset { get; set; }
        public string MatchSound { get; set; }
        public string MatchAnimation { get; set; }
        public string MatchAnimationType { get; set; }
        public string HitSound { get; set; }
        public string AnticipationSound { get; set; }
        public string AnticipationAnimation { get; set; }
        public string RespinAnimation { get; set; }
        public string StickyRespinTrigger { get; set; }

        public double Multiplier { get; set; }
        public double SyncHiddenWeight { get; set; }
        public bool ConnectedSymbol { get; set; }
        public int RespinCount { get; set; }
        public int RespinCurve { get; set; }

        /// <summary>
        /// Times this symbol has been hit since the last ResetHitCount.
        /// </summary>
        public int HitCount { get; set; }

        public bool IsWild()
        {
            return Type == "Wild";
        }

        public void ResetHitCount()
        {
            HitCount = 0;
        }
    }
}
