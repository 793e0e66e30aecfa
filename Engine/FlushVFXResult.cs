/*
 * Holds data for flush visual effects: a FlushVFXResult carries a list of FlushSpawnDatum, each
 * giving a symbol with a position and a size that are set in its constructor and read-only
 * afterwards.
 */
namespace Engine
{

	public class FlushVFXResult
	{
		public FlushVFXResult() { }

		public System.Collections.Generic.List<FlushSpawnDatum> FlushSpawnData
		{
			get;
			set;
		}
	}

	public class FlushSpawnDatum
	{
		public FlushSpawnDatum(Symbol symbol, int x, int y, int height, int width)
		{
			Symbol = symbol;
			X = x;
			Y = y;
			Height = height;
			Width = width;
		}

		public Engine.Symbol Symbol
		{
			get;
			private set;
		}

		public int X
		{
			get;
			private set;
		}

		public int Y
		{
			get;
			private set;
		}

		public int Height
		{
			get;
			private set;
		}

		public int Width
		{
			get;
			private set;
		}

	}
}
