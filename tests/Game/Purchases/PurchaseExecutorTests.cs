/*
 * Tests PurchaseExecutor, the dialog that runs one package purchase, covering its error message,
 * its grant and celebration, piggy bank packages, and the strict-granting wait that ends in an
 * error. Each test makes the executor through the UI's DialogManager, either directly or through
 * Buy, and runs a frame so its Start makes the purchase. It then presses the close button of the
 * executor's MessageDialog or CelebrationDialog and checks the user's resources, the logged events
 * and the special offer shown afterwards.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Assets.Payments;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Purchases.PurchaseTestSupport;

namespace Game.Tests.Game.Purchases
{
    public class PurchaseExecutorTests
    {
        [Theory]
        [InlineData("credits_499", true)]
        [InlineData("credits_499_auto", false)]
        public void AnUnpaidPurchaseShowsTheErrorWithItsSkuAndClosingRunsOnErrorAndTheCancelOffer(string name, bool offered)
        {
            User user = Begin();
            PurchasePackage package = Package("credits_499");
            package = new PurchasePackage { Name = name, PlatformId = package.PlatformId, Price = package.Price, Modules = package.Modules };
            PurchaseExecutor executor = null;
            var failed = Events("purchaseFailed", () => executor = Buy(package));

            Assert.Equal("slots.credits.499", failed.Single().Data["sku"]);
            Assert.Equal("The purchase of slots.credits.499 could not be completed.", executor.MessageDialog.Message.text);
            Assert.True(executor.MessageDialog.CloseButton.gameObject.activeSelf);
            Assert.False(executor.CelebrationDialog.gameObject.activeSelf);
            // A failed purchase grants nothing and leaves LastPurchase at 0.
            Assert.Equal(100000, user.Credits);
            Assert.Equal(0, user.GetResource("LastPurchase").Count);

            int errors = 0;
            // OnError is subscribed after the failure yet still counts once, so it fires when the
            // dialog is closed, not when the purchase fails.
            executor.OnError += () => errors++;
            Runtime.RunFrames(1);
            // Even after a frame, no offer appears before the close.
            Assert.Null(Shown<SpecialOfferDialog>());
            executor.MessageDialog.CloseButton.SimulateClick();
            // Unity's overloaded == reports a destroyed object as null, so this shows closing
            // destroyed the executor.
            Assert.True(executor == null);
            Assert.Equal(1, errors);
            // The cancel offer depends on the package name: it appears for "credits_499" but not
            // for "credits_499_auto".
            Assert.Equal(offered, Shown<SpecialOfferDialog>() != null);
        }

        [Fact]
        public void APaidPurchaseGrantsThePackageClosesSpecialDealsCelebratesAndThenOpensTheSuccessOffer()
        {
            User user = Begin();
            // 100 VIP points put the user in the Silver tier; LargestPurchase at 999 checks that a
            // smaller purchase does not lower it.
            user.GetResource("VIPPoints").Count = 100;
            user.GetResource("LargestPurchase").Count = 999;
            IAP.PurchasesSucceed = true;
            // A special deal dialog is opened first so the test can see the paid purchase close
            // it.
            UnityRunner.Instance.StartCoroutine(SpecialDealDialog.LoadSpecialDealDialog(new SpecialOffer { Key = "Deal", PrefabName = "SpecialDealDialog", PackageName = "offer_999" }, null, false));
            SpecialDealDialog dealDialog = Shown<SpecialDealDialog>();

            int successes = 0, closes = 0;
            PurchaseExecutor executor = UI.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor");
            executor.Init(Package("credits_499"), "test");
            executor.OnSuccess += () => successes++;
            executor.OnClose += () => closes++;
            UI.DialogManager.Queue(executor, true);
            StatsManager.LoggedEvent[] verification = null;
            // Appending 0 creates the inflow entry, so it can be read before the purchase.
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "purchase", 0);
            double inflow = StatsManager.Instance.HeartbeatData["Inflow"]["purchase"];
            var purchase = Events("purchase", () => verification = Events("purchaseVerification", () => Runtime.RunFrames(1)));

            // Silver's 10% credit bonus; the validator can't be reached, and without strict granting the grant stands.
            Assert.Equal((166000.0, 105.0), (user.Credits, user.GetResource("VIPPoints").Count));
            // 60,000 × 1.1 = 66,000 credits, giving 100,000 + 66,000 = 166,000; VIP points go from
            // 100 to 105.
            Assert.Equal((66000f, 5f), ((float)purchase.Single().Data["credits"], (float)purchase.Single().Data["vippoints"]));
            Assert.Equal("Unknown", verification.Single().Data["result"]);
            // The heartbeat inflow grows by the credits actually granted, bonus included.
            Assert.Equal(inflow + 66000, StatsManager.Instance.HeartbeatData["Inflow"]["purchase"]);
            Assert.Equal(System.DateTime.UtcNow, user.GetDate("SpecialDealEnd").Value, System.TimeSpan.FromSeconds(5));
            // LargestPurchase keeps 999 because 499 is smaller; LastPurchase records 499.
            Assert.Equal((999.0, 499.0), (user.GetResource("LargestPurchase").Count, user.GetResource("LastPurchase").Count));
            Assert.False(user.PotentiallyUnconsumedSkus.ContainsKey("slots.credits.499"));
            Assert.True(dealDialog == null);
            Assert.Equal(("+66,000", "+5 VIP"), (executor.CelebrationDialog.CreditsText.text, executor.CelebrationDialog.VIPPointsText.text));
            Assert.Equal(1, successes);
            // The success offer waits until the celebration is closed.
            Assert.Null(Shown<SpecialOfferDialog>());

            executor.CelebrationDialog.CloseButton.SimulateClick();
            Assert.True(executor == null);
            Assert.Equal(1, closes);
            // The success offer opens after closing, and the user is now a payer.
            Assert.Equal("NOW $2.99", Shown<SpecialOfferDialog>().NowDollarCost.text);
            Assert.True(user.Stats.PayerStatus);
        }

        [Fact]
        public void APaidPiggyBankPackageBreaksTheConfigsPiggyBankAndTheCelebrationAndSuccessOfferSeeWhatItHeld()
        {
            User user = Begin();
            IAP.PurchasesSucceed = true;
            // Preloads the piggy bank so the purchase has something to break.
            user.GetResource(User.PIGGY_BANK_RESOURCE).Count = 12345;
            PurchaseExecutor executor = null;
            var purchase = Events("purchase", () => executor = Buy(Package("piggybank_299")));
            // 100,000 + 12,345 = 112,345 credits; the bank is emptied and one basic collection is
            // counted.
            Assert.Equal((112345.0, 0.0, 1.0), (user.Credits, user.GetResource(User.PIGGY_BANK_RESOURCE).Count, user.GetResource("PiggyBankCollected_Basic").Count));
            Assert.Equal(12345f, purchase.Single().Data["credits"]);
            // LargestPurchase rises from 0 to this package's price of 299.
            Assert.Equal(299, user.GetResource("LargestPurchase").Count);
            Assert.Equal("+12,345", executor.CelebrationDialog.CreditsText.text);

            executor.CelebrationDialog.CloseButton.SimulateClick();
            Assert.NotNull(Shown<SpecialOfferDialog>());
        }

        // The executor's timeout is on the wall clock, so this test waits 30 real seconds.
        [Fact]
        public void UnderStrictGrantingAPaidPurchaseWaitsForVerificationThenShowsTheErrorAfter30Seconds()
        {
            User user = Begin();
            IAP.PurchasesSucceed = true;
            RemoteConfig.Experiments["StrictPurchaseGranting"] = 1;
            var clock = Stopwatch.StartNew();
            PurchaseExecutor executor = null;
            var verification = Events("purchaseVerification", () => executor = Buy(Package("credits_199")));

            Assert.Equal("Unknown", verification.Single().Data["result"]);
            Assert.Equal("Processing your purchase...", executor.MessageDialog.Message.text);
            // While waiting for verification the message cannot be closed.
            Assert.False(executor.MessageDialog.CloseButton.gameObject.activeSelf);
            // Polls in real time, 100 ms per frame, capped at 35 s so a stuck wait still ends the
            // loop.
            while (executor.MessageDialog.Message.text == "Processing your purchase..." && clock.Elapsed.TotalSeconds < 35)
            {
                Thread.Sleep(100);
                Runtime.RunFrames(1);
            }
            // The error replaced the processing message between 30 and 35 real seconds in.
            Assert.InRange(clock.Elapsed.TotalSeconds, 30, 35);
            Assert.Equal("The purchase of slots.credits.199 could not be completed.", executor.MessageDialog.Message.text);
            // No credits were granted without verification.
            Assert.Equal(100000, user.Credits);

            int errors = 0;
            executor.OnError += () => errors++;
            executor.MessageDialog.CloseButton.SimulateClick();
            // Closing the error dialog raises OnError once.
            Assert.Equal(1, errors);
        }
    }
}
