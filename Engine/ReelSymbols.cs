/*
 * A list of Symbol under its own type name, adding no behaviour.
 */
using System.Collections.Generic;

namespace Engine
{
	public class ReelSymbols : List<Symbol>
	{
		public ReelSymbols()
		{
		}
	}
}
