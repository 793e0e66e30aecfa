using System.Collections.Generic;
using System.Linq;
using Engine;
using static Game.Tests.Workbook;

namespace Game.Tests.Engine
{
    /// <summary>
    /// Sheets of a small 3x3 machine: symbols A, B and the wild W, one straight line across the
    /// middle row, and reels whose weights tests choose. Tests add or replace sheets.
    /// </summary>
    public static class TestMachines
    {
        public static object[][] MachineSheet(params object[][] extra)
        {
            var rows = new List<object[]>
            {
                Row("Name", "Test"),
                Row("BetResource", "Credits"),
                Row("ReelCount", 3),
                Row("VisibleSymbolsPerReel", 3),
                Row("ScalingBet", true),
            };
            rows.AddRange(extra);
            return rows.ToArray();
        }

        public static object[][] Symbols()
        {
            return new[]
            {
                Row("Name", "Type", "Art", "Sound", "Anim", "Hit", "AntSound", "AntAnim", "Multiplier"),
                Row("A", "Normal", "a", null, null, null, null, null, 1),
                Row("B", "Normal", "b", null, null, null, null, null, 1),
                Row("W", "Wild", "w", null, null, null, null, null, 2),
            };
        }

        /// <summary>Every reel holds the same strip of (weight, symbol) stops.</summary>
        public static object[][] Reels(params object[] weightAndName)
        {
            var rows = new List<object[]> { Row("R1", "", "", "R2", "", "", "R3", "", "") };
            for (int i = 0; i < weightAndName.Length; i += 2)
            {
                var row = new List<object>();
                for (int r = 0; r < 3; r++)
                {
                    row.Add(weightAndName[i]);
                    row.Add(weightAndName[i]);
                    row.Add(weightAndName[i + 1]);
                }
                rows.Add(row.ToArray());
            }
            return rows.ToArray();
        }

        public static object[][] MiddleLine()
        {
            return new[]
            {
                Row(1, 0, 0, 0),
                Row(null, 1, 1, 1),
                Row(null, 0, 0, 0),
                Row(),
            };
        }

        public static object[][] Rewards(params object[][] rows)
        {
            return new[] { Row("Symbol", "Type", "Count", "Reward", "Amount") }.Concat(rows).ToArray();
        }

        /// <summary>The basic machine: reels of A (weight 1) only unless others are given.</summary>
        public static Workbook Basic(object[][] reels = null, object[][] rewards = null)
        {
            return new Workbook()
                .Sheet("Machine", MachineSheet())
                .Sheet("Bets", Row("Bet", "Level"), Row(10, 0), Row(20, 5))
                .Sheet("Symbols", Symbols())
                .Sheet("ReelLayout", reels ?? Reels(1, "A"))
                .Sheet("PayLines", MiddleLine())
                .Sheet("Rewards", rewards ?? Rewards(Row("A", "Line", 3, "Credits", 5), Row("B", "Line", 3, "Credits", 2)));
        }

        public static SlotConfig Load(Workbook book)
        {
            return new SlotConfig(book.ToStream());
        }

        public static User RichUser(double credits = 1000)
        {
            var user = new User();
            user.UpdateResource(new Resource { Name = "Credits", Count = credits });
            return user;
        }
    }
}
