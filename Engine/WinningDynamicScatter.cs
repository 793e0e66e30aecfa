/*
 * Extends a scatter win with a separately stored dynamic multiplier.
 */
using System;

namespace Engine
{
    public class WinningDynamicScatter : WinningScatter
    {
        //Dynamic multiplier
        public Double DynamicMultiplier { get; set; }
    }
}
