/*
 * Tests that PurchaseSweetenerMachine spends one unit of the config's bet resource per spin and
 * returns whatever its rewarding machine's GetResult gives, null included.
 */
using Engine;
using Xunit;

namespace Game.Tests.Engine
{
    public class PurchaseSweetenerTests
    {
        /// <summary>
        /// Returns one fixed reward so the test can check by reference that Spin hands it back.
        /// </summary>
        private class OneReward : PurchaseSweetenerBaseMachine
        {
            public readonly PurchaseSweetenerReward Reward = new PurchaseSweetenerReward();

            public override PurchaseSweetenerReward GetResult()
            {
                return Reward;
            }
        }

        [Fact]
        public void PurchaseSweetener_SpinSpendsOneUnitAndReturnsTheMachinesResult()
        {
            var config = new PurchaseSweetenerBaseConfig { BetResourceName = "Sweetener" };
            var rewarding = new OneReward();
            var user = new User();
            user.GetResource("Sweetener").Count = 2;

            var machine = new PurchaseSweetenerMachine(config, rewarding);
            Assert.True(machine.CanSpin(user));
            Assert.Same(rewarding.Reward, machine.Spin(user));

            // The base machine grants nothing; the last unit is spent all the same.
            machine = new PurchaseSweetenerMachine(config, new PurchaseSweetenerBaseMachine());
            Assert.True(machine.CanSpin(user));
            Assert.Null(machine.Spin(user));
            // Two spins used both units, so CanSpin now fails.
            Assert.Equal(0, user.GetResource("Sweetener").Count);
            Assert.False(machine.CanSpin(user));
        }
    }
}
