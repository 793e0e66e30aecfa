/*
 * Extends a resource with a floating-point Weight.
 */
using System;

namespace Engine
{
    public class WeightedResource : Resource
    {
        public Double Weight { get; set; }
    }
}
