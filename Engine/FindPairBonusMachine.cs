/*
 * Runs a find-a-pair bonus. A weighted draw picks the one result the player will match, and the
 * other results are shuffled into losing picks revealed before it plus unrevealed leftovers.
 * BuildWinnings reads results and MinimumPicks from the FindPairConfig stored at construction and
 * multiplies every prize by the bet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	public class FindPairBonusMachine : BonusMachine
	{
		private FindPairConfig config;

		public FindPairBonusMachine(FindPairConfig pickConfig)
			:base(pickConfig)
		{
			config = pickConfig;
		}

		public FindPairConfig Config
		{
			get
			{
				return config;
			}
		}

		public Queue<GraphicAndResource> BuildWinnings(double betAmount, out Queue<GraphicAndResource> NonWinnings, LCG prng = null)
		{
			// The pick count runs from MinimumPicks up to one less than the result count; with
			// MinimumPicks 3 and 5 results, the floor of a value in [0,2) adds 0 or 1, giving 3 or
			// 4 picks.
			int picks = config.MinimumPicks + (int)Math.Floor(NextDouble(prng) * (config.PossibleResults.Count - config.MinimumPicks));

			Queue<GraphicAndResource> Winnings = new Queue<GraphicAndResource>();
			NonWinnings = new Queue<GraphicAndResource>();

			List<FindPairResult> possibleResults = new List<FindPairResult>();
			foreach (FindPairResult r in config.PossibleResults)
			{
				possibleResults.Add(r);
			}

			float total = 0;

			foreach (FindPairResult r in possibleResults)
			{
				total += r.Weight;
			}

			float random = (float)NextDouble(prng) * total;

			int resultIndex = 0;
			// Walks the cumulative weights: with weights 2, 3, 5 and a draw of 4, 4 is not below
			// 2, which leaves 2; 2 is below 3, so index 1 wins. If no slot matches, index 0 stays.
			for (int i = 0; i < possibleResults.Count; ++i)
			{
				if (random < possibleResults[i].Weight)
				{
					resultIndex = i;
					break;
				}
				random -= possibleResults[i].Weight;
			}
			FindPairResult result = possibleResults[resultIndex];
			List<FindPairResult> otherGraphics = new List<FindPairResult>();

			// Every losing result goes in twice, once for each tile of its pair.
			foreach (FindPairResult r in possibleResults)
			{
				if (r != result)
				{
					otherGraphics.Add(r);
					otherGraphics.Add(r); // Cause each needs 2 
				}
			}

			int numberOfNonWinners = picks - 2;

			List<FindPairResult> tempWinnings = new List<FindPairResult>();

			for (int i = 0; i < numberOfNonWinners; ++i)
			{
				FindPairResult r = otherGraphics[Rand.Next(otherGraphics.Count)];
				tempWinnings.Add(r);
				NonWinnings.Enqueue(new GraphicAndResource() { Graphic = r.Graphic, Name = r.UnscaledWin.Name, Count = r.UnscaledWin.Count * betAmount });
				// Removing both copies keeps a losing result from being revealed twice, so no pair
				// forms before the winner.
				otherGraphics.RemoveAll(x => x == r);
			}

			while (otherGraphics.Count > 0)
			{
				int index = Rand.Next(otherGraphics.Count);
				FindPairResult r = otherGraphics[index];
				NonWinnings.Enqueue(new GraphicAndResource() { Graphic = r.Graphic, Name = r.UnscaledWin.Name, Count = r.UnscaledWin.Count * betAmount });
				otherGraphics.RemoveAt(index);
			}

			// Now load the winning graphic since we don't need to show that they don't hit
			tempWinnings.Add(result);

			while (tempWinnings.Count > 0)
			{
				int index = Rand.Next(tempWinnings.Count);
				FindPairResult r = tempWinnings[index];
				Winnings.Enqueue(new GraphicAndResource() { Graphic = r.Graphic, Name = r.UnscaledWin.Name, Count = r.UnscaledWin.Count * betAmount });
				tempWinnings.RemoveAt(index);
			}
			// The winner was shuffled in once above and is appended here as the last pick, so
			// Winnings holds picks entries and ends on the completed pair.
			Winnings.Enqueue(new GraphicAndResource() { Graphic = result.Graphic, Name = result.UnscaledWin.Name, Count = result.UnscaledWin.Count * betAmount });



			return Winnings;
		}
	}
}
