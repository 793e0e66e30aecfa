/*
 * Tests a wheel bonus built from a workbook with Machine, Steps and Positions tabs. Each result
 * moves a pointer around the live positions by a weighted step count and pays each newly reached
 * position. The run ends with a result that pays nothing: either the pointer lands on a used
 * position, or nothing useful is left in reach. A helper numbers positions from 0 in the order of
 * their rewards.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;

namespace Game.Tests.Engine
{
    public class WheelBonusTests
    {
        private static WheelConfig Wheel(int spinMax, object[][] steps, params double[] rewards)
        {
            var positions = new List<object[]> { Row("Position", "Reward") };
            // Position i gets the i-th reward, so the rewards 10, 20, 30 and 40 sit at positions 0
            // to 3.
            positions.AddRange(rewards.Select((r, i) => Row(i, r)));
            return new WheelConfig(new Workbook()
                .Sheet("Machine", Row("Name", "Wheel"), Row("BetResource", "WheelSpins"), Row("SpinMax", spinMax))
                .Sheet("Steps", new[] { Row("Steps", "Weight") }.Concat(steps).ToArray())
                .Sheet("Positions", positions.ToArray())
                .ToStream());
        }

        [Fact]
        public void Wheel_MovesPayLivePositionsUntilThePointerLandsOnAUsedOne()
        {
            // A zero-weight step row and a zero-reward position are dropped on load.
            var config = Wheel(4, new[] { Row(1, 0), Row(2, 1), Row(3, 3) }, 10, 20, 30, 40, 0);
            Assert.Equal("Wheel", config.Name);
            Assert.Equal(new[] { 2, 3 }, config.PossibleSteps.Select(s => s.Steps));
            Assert.Equal(4, config.Positions.Count);
            var machine = new WheelBonusMachine(config);

            // Each seed is replayed on a second LCG, so the expected step count and path can be
            // traced next to the machine's own draws.
            for (ulong seed = 1; seed <= 20; seed++)
            {
                // The step count is a weighted pick on the first draw: below 1 of 4 gives 2 steps.
                int steps = (float)new LCG(seed).NextDouble() * 4f < 1f ? 2 : 3;
                List<WheelResult> results = machine.GetResults(100, new LCG(seed)).ToList();
                Assert.Equal(steps + 1, results.Count);

                // The pointer starts before position 0. A first move of 2 lands on 1 and pays (1 +
                // 1) × 10 = 20, and each later move wraps modulo 4.
                int pos = -1;
                var used = new HashSet<int>();
                foreach (WheelResult r in results.Take(steps))
                {
                    Assert.InRange(r.Steps, 1, 4);
                    pos = (pos + r.Steps) % 4;
                    Assert.True(used.Add(pos));
                    Assert.Equal((pos + 1) * 10, r.Winning);
                }
                // The final move wraps the same way, must land on a position already paid, and
                // pays 0.
                pos = (pos + results.Last().Steps) % 4;
                Assert.Contains(pos, used);
                Assert.Equal(0, results.Last().Winning);
            }
        }

        [Fact]
        public void Wheel_EndsEarlyWithAZeroMoveWhenNoLivePositionIsInReach()
        {
            // Four steps on a two-position wheel: the third move finds only used positions.
            var machine = new WheelBonusMachine(Wheel(2, new[] { Row(4, 1) }, 10, 20));

            // The only step row is 4, so every seed moves the same way. The first two results pay
            // the two positions between them, 10 + 20 = 30.
            List<WheelResult> results = machine.GetResults(1, new LCG(9)).ToList();

            Assert.Equal(3, results.Count);
            Assert.Equal(30, results[0].Winning + results[1].Winning);
            Assert.Equal(0, results[2].Winning);
        }

        [Fact]
        public void Wheel_EndsWithAZeroMoveWhenNoUsedPositionIsInReach()
        {
            // Reach 2 on six positions: after the first move no used position can come in reach.
            var machine = new WheelBonusMachine(Wheel(2, new[] { Row(2, 1) }, 10, 20, 30, 40, 50, 60));

            // Two results are expected: one paying move, then a move of 1 or 2 that pays nothing.
            List<WheelResult> results = machine.GetResults(1, new LCG(3)).ToList();

            Assert.Equal(2, results.Count);
            Assert.True(results[0].Winning > 0);
            Assert.Equal(0, results[1].Winning);
            Assert.All(results, r => Assert.InRange(r.Steps, 1, 2));
        }
    }
}
