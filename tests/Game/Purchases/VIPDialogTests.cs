/*
 * Drives the VIP become-member and education dialogs. The tests check the next tier's offer texts,
 * the info button that opens the member dialog, and the events a buy or a close raises. Most tests
 * set the user's VIPPoints first, because the tier that both dialogs offer follows from them. The
 * DDEcon experiment switches only how the daily bonus reads. Without IAP.PurchasesSucceed set, a
 * buy click is seen here as a purchaseFailed event, and the executor's message dialog has to be
 * closed afterwards.
 */
using System.Linq;
using Assets.Payments;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Purchases.PurchaseTestSupport;

namespace Game.Tests.Game.Purchases
{
    public class VIPDialogTests
    {
        // Opens the dialog through the DialogManager after its Init, as its callers must.
        private static T Open<T>() where T : DialogView
        {
            var dialog = UI.DialogManager.CreateDialog<T>(typeof(T).Name);
            // Init is found by reflection on T. A T with no public Init makes GetMethod return
            // null, and the Invoke then throws.
            typeof(T).GetMethod("Init").Invoke(dialog, null);
            UI.DialogManager.Queue(dialog, true);
            return dialog;
        }

        /// <summary>
        /// With DDEcon 0 the daily bonus reads +100%, and with 1 it reads 1x; every other text is
        /// the same in both cases.
        /// </summary>
        [Theory]
        [InlineData(0, "+100%")]
        [InlineData(1, "1x")]
        public void TheVIPDialogsShowTheNextTiersOfferByTheEconomyMode(int ddEcon, string dailyBonus)
        {
            User user = Begin();
            // With 500 points the user is below the top tier, and both dialogs offer Platinum, as
            // the title and the card sprites show.
            user.GetResource("VIPPoints").Count = 500;
            RemoteConfig.Experiments["DDEcon"] = ddEcon;
            VIPBecomeMemberDialog member = null;
            VIPEducationDialog education = null;
            // Both dialogs open inside one capture, so the two view events arrive in opening
            // order.
            var viewed = Events("offerDialogView", () => { member = Open<VIPBecomeMemberDialog>(); education = Open<VIPEducationDialog>(); });

            Assert.Equal(new object[] { "VIPBecomeMember", "VIPEducation" }, viewed.Select(e => e.Data["offerName"]));
            Assert.Equal(new[] { dailyBonus, "+30%", "ONLY $4.99", "+50,000" }, new[] { member.DailyBonus, member.CreditPurchases, member.Price, member.BonusCredits }.Select(t => t.text));
            Assert.Equal(new[] { dailyBonus, "+30%", "ONLY $4.99", "+50,000", "PLATINUM VIP!" },
                new[] { education.DailyBonus, education.CreditPurchases, education.Price, education.BonusCredits, education.TitleText }.Select(t => t.text));
            string screen = Runtime.DumpScreen();
            Assert.Contains("VIPCard  \"sprite: PlatinumCardBg\"", screen);
            Assert.Contains("VIPCardIcon  \"sprite: Platinum_small_icon\"", screen);
        }

        [Fact]
        public void AtTheTopTierTheVIPPageHasNoOfferToShow()
        {
            User user = Begin();
            // With 2000 points the user is at the top tier, so neither dialog raises a view event.
            user.GetResource("VIPPoints").Count = 2000;
            Assert.Empty(Events("offerDialogView", () => { Open<VIPBecomeMemberDialog>(); Open<VIPEducationDialog>(); }));
        }

        [Fact]
        public void TheInfoButtonHidesTheDialogBehindTheVIPMemberDialogUntilItCloses()
        {
            Begin();
            foreach (DialogView dialog in new DialogView[] { Open<VIPBecomeMemberDialog>(), Open<VIPEducationDialog>() })
            {
                // FindChild searches only direct children, so InfoButton has to sit right under
                // the dialog's root.
                dialog.transform.FindChild("InfoButton").GetComponent<tk2dUIItem>().SimulateClick();
                VIPMemberDialog memberDialog = Shown<VIPMemberDialog>();
                // A fresh user is Bronze. The calling dialog is hidden while the member dialog
                // shows and is active again once that dialog closes.
                Assert.Equal("Bronze", memberDialog.TierName.text);
                Assert.False(dialog.gameObject.activeSelf);
                memberDialog.CloseButton.SimulateClick();
                Assert.True(dialog.gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheTierAPurchaseReachesIsRecordedAsSeenWhenItsExecutorClosesSoTheMemberDialogDoesNotMarkItNew()
        {
            User user = Begin();
            IAP.PurchasesSucceed = true;
            // With 1995 points the user is short of Platinum, and the purchase takes them over the
            // line, as TierName then shows.
            user.GetResource("VIPPoints").Count = 1995;
            // Closing the celebration dialog closes the executor, which is when the reached tier
            // is recorded as seen, so NewTierBadge is off.
            Buy(Package("credits_999")).CelebrationDialog.CloseButton.SimulateClick();
            Open<VIPEducationDialog>().transform.FindChild("InfoButton").GetComponent<tk2dUIItem>().SimulateClick();
            VIPMemberDialog member = Shown<VIPMemberDialog>();
            Assert.Equal(("Platinum", "+30%", false), (member.TierName.text, member.CreditPurchases.text, member.NewTierBadge.activeSelf));
        }

        [Fact]
        public void OkQueuesTheExecutorForTheOfferAndClosesAndCloseLogsTheCancel()
        {
            Begin();
            foreach (DialogView dialog in new DialogView[] { Open<VIPBecomeMemberDialog>(), Open<VIPEducationDialog>() })
            {
                string name = dialog is VIPEducationDialog ? "VIPEducation" : "VIPBecomeMember";
                var failed = Events("purchaseFailed", () =>
                {
                    // BuyButton is found by child name, which works for both dialog types.
                    dialog.transform.FindChild("BuyButton").GetComponent<tk2dUIItem>().SimulateClick();
                    Runtime.RunFrames(1);
                });
                // Each buy click fails once, with the VIP sku and the dialog's own offer name as
                // its source.
                Assert.Equal(("slots.vip.499", name), ((string)failed.Single().Data["sku"], (string)failed.Single().Data["source"]));
                // Unity's overloaded == is true once the dialog's object is destroyed, so this
                // confirms the buy closed the dialog; Assert.Null would not detect that.
                Assert.True(dialog == null);
                // Closing the executor's failure message leaves nothing in front before the next
                // dialog is tried.
                Shown<PurchaseExecutor>().MessageDialog.CloseButton.SimulateClick();
            }

            foreach (DialogView dialog in new DialogView[] { Open<VIPBecomeMemberDialog>(), Open<VIPEducationDialog>() })
            {
                // Close raises one offerDialogCancel event named for that dialog and destroys the
                // dialog.
                var cancelled = Events("offerDialogCancel", () => dialog.transform.FindChild("CloseButton").GetComponent<tk2dUIItem>().SimulateClick());
                Assert.Equal(dialog is VIPEducationDialog ? "VIPEducation" : "VIPBecomeMember", cancelled.Single().Data["offerName"]);
                Assert.True(dialog == null);
            }
        }
    }
}
