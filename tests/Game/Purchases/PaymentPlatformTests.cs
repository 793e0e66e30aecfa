/*
 * Tests the payment platforms and the purchase manager's handling of store state: the Google
 * platform's init retry, recording and clearing potentially unconsumed SKUs, consuming leftover
 * store purchases at game start, strict granting that waits for verification, and the iOS and
 * Facebook platforms. Begin sets up the game, UI and dialog prefabs; IAP's static fields decide
 * whether store purchases succeed and what the store still holds. Events and Logged capture the
 * stats events and log text produced inside their lambdas, so each assertion sees only what that
 * action caused.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Payments;
using Engine;
using Xunit;
using static Game.Tests.Game.GameTestSupport;
using static Game.Tests.Game.Purchases.PurchaseTestSupport;

namespace Game.Tests.Game.Purchases
{
    public class PaymentPlatformTests
    {
        [Fact]
        public void GoogleInitRetriesWithTheStorePackagesWhenNoProductsComeBack()
        {
            Begin();
            // An empty package list makes the store answer with nothing, which triggers a retry.
            string log = Logged(() => new GooglePaymentPlatform().InitPackages(new string[0]));
            int retry = log.IndexOf("Received null / empty IAP back from requestProductData; retrying...");
            Assert.True(retry >= 0);
            // Searching from the retry message onward checks that the re-init with the store's
            // packages and its success come after the retry.
            Assert.Contains("Initializing packages: [slots.credits.199, slots.credits.499,", log.Substring(retry));
            Assert.Contains("Successfully received: ", log.Substring(retry));
        }

        [Fact]
        public void GoogleRecordsAPotentiallyUnconsumedSkuBeforeBuyingAndVerifiesAndClearsItOnceTheStoreHasBeenPaid()
        {
            User user = Begin();
            // PurchasesSucceed is still false, so this purchase fails.
            PurchaseAttempt attempt = PlatformConstants.PurchaseManager.Purchase(Package("credits_499"), "test", "");
            Assert.Equal(PurchaseAttempt.PurchaseState.Failed, attempt.State);
            // The SKU was recorded before the store call, so it stays even though the purchase
            // failed, with the package's name, price and grants.
            LeftOverPurchase record = user.PotentiallyUnconsumedSkus["slots.credits.499"];
            Assert.Equal(("credits_499", 499f), (record.Name, record.Price));
            Assert.Equal(new[] { ("Credits", 60000.0), ("VIPPoints", 5.0) }, record.ResourceGrants.Select(r => (r.Name, r.Count)));

            // The paid purchase's receipt is the one verified, not the failed one's.
            IAP.PurchasesSucceed = true;
            // Now the store pays; the single verification event carries the paid SKU.
            var verification = Events("purchaseVerification", () => attempt = PlatformConstants.PurchaseManager.Purchase(Package("credits_199"), "test", ""));
            Assert.Equal(PurchaseAttempt.PurchaseState.Complete, attempt.State);
            Assert.Equal("slots.credits.199", verification.Single().Data["sku"]);
            // Only the failed purchase's record is left: the paid one's record was cleared after
            // payment.
            Assert.Equal(new[] { "slots.credits.499" }, user.PotentiallyUnconsumedSkus.Keys);
        }

        [Fact]
        public void LeftoverStorePurchasesAreConsumedAndGrantedOnceAtGameStart()
        {
            User saved = Begin();
            IAP.PurchasesSucceed = true;
            // A saved record for a SKU whose grant the store may still owe.
            saved.PotentiallyUnconsumedSkus["slots.credits.999"] = new LeftOverPurchase
            {
                Name = "credits_999", Price = 999, ResourceGrants = new List<Resource> { new Resource { Name = "Credits", Count = 165000 } }
            };
            // Saved to disk so the reloaded user, a new object, still carries the record.
            UserManager.Instance.Save(true);
            // The store holds three purchases: one with a saved record, one known only from the
            // config's packages, and one with no package at all.
            IAP.androidPurchasedItems.AddRange(new[] { "slots.credits.999", "slots.credits.199", "slots.gone" }.Select(sku => new GooglePurchase { productId = sku }));

            // The game starts again: the boot loads the config and the saved user, then the store consumes what it still holds.
            StatsManager.LoggedEvent[] purchases = null;
            string log = Logged(() => purchases = Events("purchase", () =>
            {
                new UnityEngine.GameObject("Boot").AddComponent<Boot>();
                UnityEngine.Runtime.RunFrames(5);
                PlatformConstants.PurchaseManager.DoGameStartActions();
            }));

            User user = UserManager.Instance.User;
            Assert.NotSame(saved, user);
            // The SKU without a package is consumed but logs no purchase event.
            Assert.Equal(new[] { "slots.credits.999", "slots.credits.199" }, purchases.Select(e => e.Data["sku"]));
            Assert.All(purchases, e => Assert.Equal("LeftOver", e.Data["source"]));
            // 100,000 starting credits, plus 165,000 from the saved record for the 999 SKU, plus
            // 20,000 from the config's 199 package.
            Assert.Equal(100000 + 165000 + 20000, user.Credits);
            // The saved record grants only credits, so both VIP points come from the 199 package.
            Assert.Equal(2, user.GetResource("VIPPoints").Count);
            Assert.Empty(user.PotentiallyUnconsumedSkus);
            Assert.Contains("Consumed product after-the-fact successfully: slots.credits.199", log);
            Assert.Contains("Could not find package for slots.gone but consuming it anyways to clear the queue.", log);

            // A later re-init (after a failed purchase, an empty answer, or the poll) finds nothing left to grant.
            PlatformConstants.PurchaseManager.RetryInitPackages();
            // Credits are unchanged, so the consumed purchases are not granted a second time.
            Assert.Equal(100000 + 165000 + 20000, user.Credits);
        }

        [Fact]
        public void UnderStrictGrantingALeftoverStorePurchaseIsVerifiedBeforeItIsGranted()
        {
            User user = Begin();
            IAP.PurchasesSucceed = true;
            // Turns on strict granting through the remote config experiment.
            RemoteConfig.Experiments["StrictPurchaseGranting"] = 1;
            IAP.androidPurchasedItems.Add(new GooglePurchase { productId = "slots.credits.199" });
            var verification = Events("purchaseVerification", () =>
            {
                // Packages are initialised before the game-start actions, which consume the
                // store's leftover purchase.
                PlatformConstants.PurchaseManager.RetryInitPackages();
                PlatformConstants.PurchaseManager.DoGameStartActions();
            });

            // The validator can't be reached, so nothing is granted yet.
            Assert.Equal(("slots.credits.199", "LeftOver", "Unknown"), ((string)verification.Single().Data["sku"], (string)verification.Single().Data["source"], (string)verification.Single().Data["result"]));
            // With the verification result Unknown, credits stay at the starting 100,000.
            Assert.Equal(100000, user.Credits);
        }

        [Fact]
        public void IOSAndFacebookPlatformsInitAtOnceAndLeaveAPurchasePending()
        {
            Begin();
            IAP.PurchasesSucceed = true;
            // Both platforms are driven through the same steps: init, game start, purchase.
            foreach (PaymentPlatform platform in new PaymentPlatform[] { new IOSPaymentPlatform(), new FacebookPaymentPlatform() })
            {
                platform.InitPackages(new[] { "slots.credits.199" });
                platform.DoGameStartActions();
                var attempt = new PurchaseAttempt { Package = Package("credits_199"), Source = "test" };
                platform.Purchase(attempt);
                Assert.True(platform.DidInit);
                // DidInit is true right after InitPackages, and the purchase stays Pending even
                // though store purchases are set to succeed.
                Assert.Equal(PurchaseAttempt.PurchaseState.Pending, attempt.State);
            }
        }
    }
}
