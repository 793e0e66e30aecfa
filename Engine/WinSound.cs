/*
 * Picks a random sound for wins whose win-to-bet ratio lies in [MinWin, MaxWin).
 */
using System;

namespace Engine
{
    public class WinSound
    {
        public double MinWin;
        public double MaxWin;
        public string[] SoundNames;
        public static Random rand = new Random();

        public bool WithinRange(double win, double betAmount)
        {
            // A win of 50 on a bet of 10 gives 5, which falls inside a 5–10 range but not a 1–5
            // one.
            double ratio = win / betAmount;
            return (ratio >= MinWin && ratio < MaxWin);
        }

        public string SoundName
        {
            get 
            {
                
                // An empty list gives null; otherwise the shared static generator picks any name.
                if (SoundNames.Length == 0) return null;
                int ind = rand.Next(SoundNames.Length);
                return SoundNames[ind];
            }
        }
    }
}
