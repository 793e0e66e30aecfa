using System.Collections.Generic;
using System.Linq;
using Engine;

/// <summary>
/// Prepares where flush effects spawn, so that no two effects cover the same cells.
/// </summary>
public class FlushVFXComponent
{
	/// <summary>
	/// Replaces the contents of filtered with the data of unfiltered, tallest first, leaving out
	/// each datum whose rows overlap those of a datum already kept on the same reel. Of equal
	/// heights the earlier datum wins.
	/// </summary>
	public void FilterOverlappingHeightSpawnData(List<FlushSpawnDatum> unfiltered, List<FlushSpawnDatum> filtered)
	{
		filtered.Clear();
		foreach (FlushSpawnDatum datum in unfiltered.OrderByDescending(d => d.Height))
		{
			if (!filtered.Exists(kept => kept.X == datum.X && kept.Y < datum.Y + datum.Height && datum.Y < kept.Y + kept.Height))
			{
				filtered.Add(datum);
			}
		}
	}
}
