/*
 * Runs twenty spins of one machine from an LCG seed and records each spin's stop positions and the
 * user's credits as one string. Equal seeds must give equal strings and different seeds different
 * strings. It also checks the ranges of the LCG's integer and double draws.
 */
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class RepeatableSpinTests
    {
        private static string Play(ulong seed)
        {
            var config = Load(Basic(Reels(3, "A", 2, "B", 1, "W", 2, "B", 3, "A", 1, "B", 2, "W", 1, "A")));
            var machine = new SlotMachine(config);
            User user = RichUser();
            var options = new SpinOptions { PRNG = new LCG(seed) };
            // Each spin's stops and credit balance are joined, so any difference in any of the
            // twenty spins makes the strings differ.
            return string.Join("|", Enumerable.Range(0, 20).Select(i => string.Join(",", machine.Spin(10, user, options).Result.FinalPositions) + ":" + user.Credits));
        }

        [Fact]
        public void SpinsWithAnLcgRepeatExactlyFromTheSameSeed()
        {
            Assert.Equal(Play(7), Play(7));
            Assert.NotEqual(Play(7), Play(8));

            var lcg = new LCG(7);
            Assert.All(Enumerable.Range(0, 1000), i =>
            {
                Assert.True(lcg.NextInt() >= 0);
                // NextDouble stays in [0, 1) up to the bound used here.
                Assert.InRange(lcg.NextDouble(), 0, 0.9999999999);
            });
        }
    }
}
