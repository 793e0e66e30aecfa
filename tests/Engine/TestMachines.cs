using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Machine;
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

        public static object[][] Symbols(params object[][] extra)
        {
            return new[]
            {
                Row("Name", "Type", "Art", "Sound", "Anim", "Hit", "AntSound", "AntAnim", "Multiplier"),
                Row("A", "Normal", "a", null, null, null, null, null, 1),
                Row("B", "Normal", "b", null, null, null, null, null, 1),
                Row("W", "Wild", "w", null, null, null, null, null, 2),
            }.Concat(extra).ToArray();
        }

        /// <summary>A Symbols row with the optional columns: multiplier, sync-hidden weight, respin count and sticky trigger.</summary>
        public static object[] Sym(string name, string type = "Normal", double multiplier = 1, double syncWeight = 0, int respins = 0, string trigger = null)
        {
            return Row(name, type, name.ToLower(), null, null, null, null, null, multiplier, syncWeight, false, respins, null, 0, trigger);
        }

        /// <summary>One strip per reel, each a space-separated list of symbols of weight 1.</summary>
        public static object[][] Strips(params string[] reels)
        {
            string[][] names = reels.Select(r => r.Split(' ')).ToArray();
            var rows = new List<object[]> { Row("R1", "", "", "R2", "", "", "R3", "", "") };
            for (int i = 0; i < names.Max(n => n.Length); i++)
            {
                rows.Add(names.SelectMany(n => i < n.Length ? new object[] { 1, 1, n[i] } : new object[] { null, null, null }).ToArray());
            }
            return rows.ToArray();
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
        public static Workbook Basic(object[][] reels = null, object[][] rewards = null, object[][] machine = null, object[][] symbols = null)
        {
            return new Workbook()
                .Sheet("Machine", MachineSheet(machine ?? new object[0][]))
                .Sheet("Bets", Row("Bet", "Level"), Row(10, 0), Row(20, 5))
                .Sheet("Symbols", symbols ?? Symbols())
                .Sheet("ReelLayout", reels ?? Reels(1, "A"))
                .Sheet("PayLines", MiddleLine())
                .Sheet("Rewards", rewards ?? Rewards(Row("A", "Line", 3, "Credits", 5), Row("B", "Line", 3, "Credits", 2)));
        }

        /// <summary>
        /// Reels of B with one super symbol of the size ("2", "Size 3") and rates given, placed by
        /// a weight on reel 0 at the placement row, and always of A (art Super_A_2, Super_A_3).
        /// Rewards: A Line 2, B Line 3.
        /// </summary>
        public static Workbook SuperSymbols(string size, double hit, double tease, int placementRow, object[][] reels = null)
        {
            var placements = new[] { Row("r0", 0, 0, 0), Row("r1", 0, 0, 0), Row("r2", 0, 0, 0) };
            placements[placementRow][1] = 1;
            return Basic(reels ?? Reels(1, "B"), Rewards(Row("A", "Line", 2, "Credits", 5), Row("B", "Line", 3, "Credits", 2)),
                    symbols: Symbols(Sym("Super_A_2"), Sym("Super_A_3")))
                .Sheet("SuperSymbol", Row("Size", "Hit", "Tease", "Min", "Max"), Row(size, hit, tease, 1, 2))
                .Sheet("SuperSymbolPlacements", new[] { Row("Placements"), Row(size), Row("Row", "R1", "R2", "R3") }.Concat(placements).ToArray())
                .Sheet("SuperSymbolWeights", Row("Weights"), Row(size), Row("Symbol", "R1", "R2", "R3"), Row("A", 1, 1, 1));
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

        /// <summary>A managed result stopping the reels at the given positions ("0,2,1").</summary>
        public static WeightedResultString Stops(string stops, string extra = "")
        {
            return new WeightedResultString { ResultString = stops, Weight = 1, ExtraData = extra };
        }

        /// <summary>
        /// A machine whose managed spins always draw the one result given; tests change its
        /// ResultString between spins to move the reels.
        /// </summary>
        public static SlotMachine Forced(SlotConfig config, WeightedResultString result)
        {
            if (config.SpinResultWeights == null)
            {
                config.SpinResultWeights = new List<SpinResultWeights> { new SpinResultWeights { Type = ResultType.StandardWin, NeutralWeight = 1 } };
            }
            var results = new MachineResultCollection();
            foreach (ResultType type in Enum.GetValues(typeof(ResultType)))
            {
                results.Results[type] = new List<WeightedResultString> { result };
            }
            return new SlotMachine(config, results);
        }

        /// <summary>Options for a managed spin that leaves out the credit bands.</summary>
        public static SpinOptions Managed()
        {
            return new SpinOptions { ManagedMode = true, IgnoreManagedBands = true };
        }

        /// <summary>Runs the test with GameConfig.Instance replaced (tests of the "GameConfig" collection only).</summary>
        public static void WithGameConfig(GameConfig config, Action test)
        {
            GameConfig saved = GameConfig.Instance;
            GameConfig.Instance = config;
            try
            {
                test();
            }
            finally
            {
                GameConfig.Instance = saved;
            }
        }
    }
}
