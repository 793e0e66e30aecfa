/*
 * Tests purchase pages. GetPackagesForPage keeps the packages whose conditions hold, orders them
 * cheapest first and cuts them to the requested count. The dynamic buy page starts near the last
 * purchase, and the PurchaseDialog shows a page and buys through the executor. Page reduces the
 * result to package names for comparison.
 */
using System.Linq;
using Assets.Payments;
using Engine;
using Xunit;
using static Game.Tests.Game.Purchases.PurchaseTestSupport;

namespace Game.Tests.Game.Purchases
{
    public class PurchasePageTests
    {
        private static string[] Page(string page, int count) =>
            PlatformConstants.PurchaseManager.GetPackagesForPage(page, count).Select(p => p.Name).ToArray();

        [Fact]
        public void APageKeepsThePackagesWhoseConditionsHoldCheapestFirstInTheExpectedCount()
        {
            User user = Begin();
            // A count of -1 returns every package the page allows.
            Assert.Equal(new[] { "credits_199", "credits_499", "credits_999" }, Page("BuyPage", -1));
            Assert.Equal(new[] { "credits_199", "credits_499" }, Page("BuyPage", 2));
            Assert.Equal(new[] { "sale_199", "sale_499", "sale_999" }, Page("SalePage", 3));
            // An unknown page name yields an empty list, not an error.
            Assert.Empty(Page("NoSuchPage", 3));

            user.Stats.PayerStatus = true;
            // Payer status unlocks the 19.99 package on the buy page.
            Assert.Equal(new[] { "credits_199", "credits_499", "credits_999", "credits_1999" }, Page("BuyPage", -1));
            user.GetResource("VIPPoints").Count = 2000;
            // With 2,000 VIP points the VIP page offers no package.
            Assert.Empty(Page("VIPPage", 1));
        }

        [Theory]
        [InlineData(0, 999, "credits_199", "credits_499")]
        [InlineData(1, 199, "credits_199", "credits_499")]
        [InlineData(1, 999, "credits_499", "credits_999")]
        [InlineData(1, 1999, "credits_999", "credits_1999")]
        public void TheDynamicBuyPageStartsOneBelowTheLastPurchaseWithinThePage(int experiment, int lastPrice, params string[] expected)
        {
            User user = Begin();
            user.Stats.PayerStatus = true;
            RemoteConfig.Experiments["DeluxeDynamicBuyPage"] = experiment;
            user.GetResource("LastPurchase").Count = lastPrice;
            Assert.Equal(expected, Page("BuyPage", 2));
        }

        [Fact]
        public void ThePurchasePageShowsItsPackagesAndABuyButtonRunsTheExecutor()
        {
            User user = Begin();
            IAP.PurchasesSucceed = true;
            int completed = 0;
            // The source and detail given here are the ones the purchase event reports.
            UI.ShowPurchaseDialog("lobby", "buyButton", () => completed++, "BuyPage");
            PurchaseDialog page = Shown<PurchaseDialog>();
            Assert.Equal(new[] { "20,000", "60,000", "150,000" }, page.CreditAmount.Select(t => t.text));
            Assert.Equal(new[] { "$1.99", "$4.99", "$9.99" }, page.Price.Select(t => t.text));

            var purchase = Events("purchase", () =>
            {
                // The second button is the 4.99 package, which grants 60,000 credits.
                page.BuyButtons[1].SimulateClick();
                UnityEngine.Runtime.RunFrames(1);
            });
            Assert.Equal(("slots.credits.499", "lobby", "buyButton"), ((string)purchase.Single().Data["sku"], (string)purchase.Single().Data["source"], (string)purchase.Single().Data["detail"]));
            Assert.Equal(100000 + 60000, user.Credits);
            Assert.Equal(1, completed);
            Assert.Equal("+60,000", Shown<PurchaseExecutor>().CelebrationDialog.CreditsText.text);

            page.CloseButton.SimulateClick();
            UI.ShowPurchaseDialog("energy", "", null, "EnergyPage");
            page = Shown<PurchaseDialog>();
            // The energy page has a single package, so the other two buttons are hidden.
            Assert.Equal(new[] { true, false, false }, page.BuyButtons.Select(b => b.gameObject.activeSelf));
            Assert.Equal(("10", "$0.99"), (page.CreditAmount[0].text, page.Price[0].text));
        }
    }
}
