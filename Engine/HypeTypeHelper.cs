using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public static class HypeTypeHelper
    {
        /// <summary>
        /// Every HypeType member, in declaration order.
        /// </summary>
        public static IEnumerable<HypeType> AllTypes()
        {
            return Enum.GetValues(typeof(HypeType)).Cast<HypeType>();
        }
    }
}
