namespace Engine
{
    public enum CarouselType
    {
        /// <summary>
        /// Declaration order fixes the integer values. Generic covers every card type not listed.
        /// </summary>
        CrossPromo,     // X-Promo
        Sales,          // IAP
        NextLevel,      // Next Level
        RateApp,        // Rate App
        WatchToEarn,    // Watch To Earn
        Challenges,     // Challenge, Streak
        Machine,        // Machine Card
        Purchase,       // Purchase Date
        Generic,        // All Others
    }
}
