using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Used for the weighted results approach.
    /// </summary>
    public class WeightedResultString
    {
        /// <summary>
        /// Comma-separated reel positions, one per reel, such as "3,7,12".
        /// </summary>
        public string ResultString;
        public float Weight;
        public float Multiple;
        /// <summary>
        /// Format is "a|b|c/secondary": the integers before the first '/' are separated by '|', and
        /// the text after it is the secondary data.
        /// </summary>
        public string ExtraData;

        // Convert the string into the symbol positions. This is the input to the stops->grid approach (as opposed to the more flexible grid->stops)
        public List<int> GetReelPositions()
        {
            var array = ResultString.Split(',');
            List<int> posList = new List<int>();
            for (int i = 0; i < array.Length; ++i)
            {
                // Convert.ToInt32 throws FormatException on an entry that is not a number,
                // including the empty entry left by a trailing comma.
                posList.Add(Convert.ToInt32(array[i]));
            }

            return posList;
        }

        public List<int> GetExtraIntData()
        {
            var array = ExtraData.Split('/');
            // "2|5/free" yields [2, 5].
            var intParts = array[0].Split('|');
            List<int> posList = new List<int>();
            for (int i = 0; i < intParts.Length; ++i)
            {
                posList.Add(Convert.ToInt32(intParts[i]));
            }

            return posList;
        }

        public string GetExtraSecondaryData()
        {
            var array = ExtraData.Split('/');
            // Returns only the text between the first and second '/', or null when there is no
            // '/'.
            if (array.Length > 1)
            {
                return array[1];
            }
            else return null;
        }
    }
}
