/*
 * Tests the dialog that asks to spend energy on an action. Init receives the cost, a stats source
 * name, the texts, a success callback and a null. With enough energy, Buy spends it, records the
 * outflow and calls back. With too little energy, or with no resource config, the dialog opens in
 * a not-enough-energy form whose Buy either opens the energy purchase page or just closes.
 * m_unlocked counts the success callbacks.
 */
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Game.Dialogs.DialogPrefabs;

namespace Game.Tests.Game.Dialogs
{
    public class SpendEnergyDialogTests
    {
        /// <summary>
        /// Counts calls to the success callback; each test gets its own instance, so it starts at
        /// zero.
        /// </summary>
        private int m_unlocked;

        private SpendEnergyDialog OpenSpendEnergy(User user, double energy)
        {
            // The energy is set before the dialog opens, because the dialog shows its form
            // immediately after opening.
            user.SetResource("Energy", energy);
            SpendEnergyDialog prefab = Register<SpendEnergyDialog>("SpendEnergyDialog");
            prefab.Title = Text(prefab, "Title");
            prefab.Body = Text(prefab, "Body");
            prefab.BuyButton = Child<tk2dUIItem>(prefab, "Buy");
            prefab.ButtonText = Text(prefab.BuyButton, "BuyText");
            prefab.CloseButton = Child<tk2dUIItem>(prefab, "Close");
            // The purchase page as the host builds it.
            Program.RegisterScenesAndPrefabs();
            return Open<SpendEnergyDialog>(GameTestSupport.CreateUI(), "SpendEnergyDialog",
                d => d.Init(30, "unlockMachine", "Unlock?", "Spend 30 Energy to unlock.", "You need {0} Energy.", () => m_unlocked++, null));
        }

        [Fact]
        public void BuyWithEnoughEnergySpendsItAndUnlocks()
        {
            User user = GameTestSupport.Start();
            SpendEnergyDialog dialog = OpenSpendEnergy(user, 50);
            Assert.Equal(new[] { "Unlock?", "Spend 30 Energy to unlock.", "30" }, new[] { dialog.Title, dialog.Body, dialog.ButtonText }.Select(t => t.text));

            Click("Buy");
            // 50 minus 30 leaves 20, and the 30 is recorded as an Energy outflow under the source
            // name.
            Assert.Equal(20, user.GetResource("Energy").Count);
            Assert.Equal(30, user.Stats.Outflows["Energy"]["unlockMachine"]);
            Assert.Equal(1, m_unlocked);
            Assert.True(dialog == null);
        }

        [Fact]
        public void WithoutAResourceConfigTheDialogOpensAsNotEnoughEnergyAndBuyJustCloses()
        {
            User user = GameTestSupport.Start();
            // With no configs, the dialog finds no Energy config and opens in the not-enough form
            // even though the user has 50.
            PlatformConstants.SetConfigs(new object[0]);
            SpendEnergyDialog dialog = OpenSpendEnergy(user, 50);
            Assert.Equal(new[] { "Not enough Energy!", "Buy" }, new[] { dialog.Title, dialog.ButtonText }.Select(t => t.text));

            Click("Buy");
            Assert.Equal(0, m_unlocked);
            Assert.True(dialog == null);
        }

        [Fact]
        public void BuyWithoutEnoughEnergyOpensTheEnergyPurchasePage()
        {
            User user = GameTestSupport.Start();
            SpendEnergyDialog dialog = OpenSpendEnergy(user, 10);
            Assert.Equal(new[] { "Not enough Energy!", "You need 30 Energy.", "Buy" }, new[] { dialog.Title, dialog.Body, dialog.ButtonText }.Select(t => t.text));

            Click("Buy");
            StatsManager.LoggedEvent logged = StatsManager.Instance.Events.Last(e => e.Name == "outOfEnergy");
            // The logged wallet and spend amounts are doubles: 10 held and 30 attempted.
            Assert.Equal(10.0, logged.Data["current_wallet"]);
            Assert.Equal(30.0, logged.Data["attempted_spend_amount"]);
            PurchaseDialog page = UnityEngine.Object.FindObjectOfType<PurchaseDialog>();
            // The purchase page receives the same source name that was passed to Init.
            Assert.Equal(("EnergyPage", "unlockMachine"), (page.PageName, page.Source));
            // Nothing is spent when the purchase page opens instead.
            Assert.Equal(10, user.GetResource("Energy").Count);
            Assert.Equal(0, m_unlocked);
            Assert.True(dialog == null);
        }
    }
}
