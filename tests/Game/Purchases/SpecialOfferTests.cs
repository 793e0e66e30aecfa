/*
 * Runs the special offer and special deal dialogs through their coroutine loaders. The tests check
 * the texts each dialog shows, how it handles offer images, unknown packages and countdowns, and
 * the events raised on view, click and cancel. Each test calls Begin first and starts a loader on
 * UnityRunner. It runs frames only where an image load or a purchase needs them, then reads the
 * dialog back through Shown. Offers come from SpecialOfferManager by key, while Deal builds its
 * own offer so one test can vary its image URL or package.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Payments;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.GameTestSupport;
using static Game.Tests.Game.Purchases.PurchaseTestSupport;

namespace Game.Tests.Game.Purchases
{
    public class SpecialOfferTests
    {
        /// <summary>
        /// Single throws if no offer, or more than one, has this key, so a renamed or duplicated
        /// offer fails the test here.
        /// </summary>
        private static SpecialOffer Offer(string key) => SpecialOfferManager.Instance.Offers.Single(o => o.Key == key);

        /// <summary>
        /// Every deal gets a 0.7 discount and the SpecialDealDialog prefab, and only the image URL
        /// and package change between tests.
        /// </summary>
        private static SpecialOffer Deal(string imageUrl = null, string package = "offer_999") =>
            new SpecialOffer { Key = "Deal", PrefabName = "SpecialDealDialog", PackageName = package, PercentageDiscount = 0.7f, ImageURL = imageUrl };

        [Fact]
        public void AnOfferWithoutAnImageOpensAtOnceShowingItsDiscountCreditsAndPrices()
        {
            Begin();
            // With no image to fetch, the dialog is shown without running a frame, and one view
            // event names the offer.
            var viewed = Events("offerDialogView", () => UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(Offer("ComeBackOffer"))));
            SpecialOfferDialog dialog = Shown<SpecialOfferDialog>();
            Assert.Equal("ComeBackOffer", viewed.Single().Data["offerName"]);
            // A 0.7 discount shows as 70. Each price is split into a dollar part and a cents part:
            // $9 and .99 before, $2 and .99 now. The shadow texts match their front texts.
            Assert.Equal(new[] { "70", "70", "150,000", "$9", ".99", "$2", ".99", "$2", ".99" }, new[] { dialog.PercentageDiscount, dialog.PercentageDiscountShadow,
                dialog.CreditAmount, dialog.WasDollarCost, dialog.WasCentCost, dialog.NowDollarCost, dialog.NowCentCost, dialog.NowDollarCostShadow, dialog.NowCentCostShadow }.Select(t => t.text));
            // With no ImageURL, the image object stays inactive.
            Assert.False(dialog.OfferImage.gameObject.activeSelf);

            dialog.CloseButton.SimulateClick();
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(Offer("ThankYouOffer")));
            dialog = Shown<SpecialOfferDialog>();
            // ThankYouOffer's dialog puts the whole labelled price, such as WAS $9.99, into its
            // dollar texts rather than just the dollar part.
            Assert.Equal(("WAS $9.99", "NOW $2.99"), (dialog.WasDollarCost.text, dialog.NowDollarCost.text));
        }

        [Fact]
        public void AnOfferImageIsLoadedFromAFileAndAnImageThatFailsOpensNoDialog()
        {
            Begin();
            string image = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
                SpecialOffer offer = Offer("ComeBackOffer");
                offer.ImageURL = "file://" + image;
                UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(offer));
                // With an image set, the dialog only appears after a frame has run.
                Runtime.RunFrames(1);
                SpecialOfferDialog dialog = Shown<SpecialOfferDialog>();
                Assert.True(dialog.OfferImage.gameObject.activeSelf);
                Assert.Contains("OfferImage  \"sprite: Image\"", Runtime.DumpScreen());
                dialog.CloseButton.SimulateClick();

                UnityRunner.Instance.StartCoroutine(SpecialDealDialog.LoadSpecialDealDialog(Deal("file://" + image), null, false));
                Runtime.RunFrames(1);
                Assert.True(Shown<SpecialDealDialog>().OfferImage.gameObject.activeSelf);
                Shown<SpecialDealDialog>().CloseButton.SimulateClick();
            }
            finally
            {
                // The file is deleted in finally, so it goes even when an assertion above fails.
                File.Delete(image);
            }

            // Three loads start here: ThankYouOffer with no image, then ComeBackOffer and a deal,
            // each pointed at an https image.
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(Offer("ThankYouOffer")));
            Offer("ComeBackOffer").ImageURL = "https://images.example/offer.png";
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(Offer("ComeBackOffer")));
            UnityRunner.Instance.StartCoroutine(SpecialDealDialog.LoadSpecialDealDialog(Deal("https://images.example/deal.png"), null, false));
            Runtime.RunFrames(2);
            // After two frames only one dialog is queued, so the two loads with web images added
            // none.
            Assert.Single(UI.DialogManager.GetQueuedDialogs());
        }

        [Fact]
        public void AnOfferForAnUnknownPackageIsLoggedAndItsCloseButtonStillClosesIt()
        {
            Begin();
            // The deal's package name matches no package, and the log captured while it loads must
            // report that name.
            string log = Logged(() => UnityRunner.Instance.StartCoroutine(SpecialDealDialog.LoadSpecialDealDialog(Deal(package: "no_such_package"), null, false)));
            Assert.Contains("Invalid package set in Special Offer: no_such_package", log);
            Shown<SpecialDealDialog>().CloseButton.SimulateClick();
            // After the package error, Close still removes the deal dialog.
            Assert.Null(Shown<SpecialDealDialog>());
        }

        [Fact]
        public void PurchaseQueuesTheExecutorForTheOfferAndEveryCloseStampsLastViewedAndLogsTheCancel()
        {
            Begin();
            SpecialOffer offer = Offer("ComeBackOffer");
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(offer));
            SpecialOfferDialog dialog = Shown<SpecialOfferDialog>();
            // The purchase click and one frame run inside the purchaseFailed capture, which gives
            // the queued executor time to report its failure.
            var failed = Events("purchaseFailed", () =>
            {
                Assert.Equal("ComeBackOffer", Events("offerDialogClick", () => dialog.PurchaseButton.SimulateClick()).Single().Data["offerName"]);
                Runtime.RunFrames(1);
            });
            // The failure carries the offer package's sku and gives SpecialOffer as its source.
            Assert.Equal(("slots.offer.999", "SpecialOffer"), ((string)failed.Single().Data["sku"], (string)failed.Single().Data["source"]));
            // A purchase click does not stamp LastViewed; it stays at DateTime.MinValue until the
            // dialog is closed.
            Assert.Equal(DateTime.MinValue, offer.LastViewed);

            var cancelled = Events("offerDialogCancel", () => dialog.CloseButton.SimulateClick());
            Assert.Equal("ComeBackOffer", cancelled.Single().Data["offerName"]);
            // Closing stamps LastViewed with the current UTC time, allowing five seconds either
            // way.
            Assert.Equal(DateTime.UtcNow, offer.LastViewed, TimeSpan.FromSeconds(5));
            // Right after this close, the buy-page cancel trigger finds no active offer.
            Assert.Null(SpecialOfferManager.Instance.GetActiveOffer<BuyPageCancelTrigger, TriggerParams>(new TriggerParams()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ASpecialDealCountsDownToTheUsersSpecialDealEndWhenAsked(bool countdown)
        {
            User user = Begin();
            // The end is set one hour and thirty seconds ahead, so after one frame the timer still
            // reads 01:00:xx.
            user.SetDate("SpecialDealEnd", DateTime.UtcNow.AddHours(1).AddSeconds(30));
            UnityRunner.Instance.StartCoroutine(SpecialDealDialog.LoadSpecialDealDialog(Deal(), null, countdown));
            SpecialDealDialog dialog = Shown<SpecialDealDialog>();
            // The timer object is active only when a countdown was asked for.
            Assert.Equal(countdown, dialog.Timer.gameObject.activeSelf);
            Runtime.RunFrames(1);
            // With countdown off, the timer text is not set to the remaining time.
            Assert.Equal(countdown, dialog.Timer.Text.text.StartsWith("01:00:"));
        }
    }
}
