using System;
using System.Collections.Generic;

namespace Engine
{
    public static class ListEx
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates), drawing from rand.
        /// </summary>
        public static void Shuffle<T>(this List<T> list, Random rand)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rand.Next(i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
