/*
 * A list of boolean flags; the second constructor copies the given sequence.
 */
using System.Collections.Generic;

namespace Engine
{
	public class ReelMask : List<bool>
	{
		public ReelMask()
		{
		}

        public ReelMask(IEnumerable<bool> mask) : base(mask)
        {

        }
    }
}
