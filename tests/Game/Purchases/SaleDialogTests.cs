/*
 * Tests the sale dialog: what it shows for the config's single sale, the per-second timer that
 * closes it when the sale ends, the cancel event, and buying through its buttons. OpenSale moves
 * the sale's window around the current time and opens the dialog through the DialogManager,
 * running a frame so it fills in. Events captures the sale events logged during each action.
 */
using System;
using System.Linq;
using Assets.Payments;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Purchases.PurchaseTestSupport;

namespace Game.Tests.Game.Purchases
{
    public class SaleDialogTests
    {
        // Opens the sale dialog the way the lobby's sale banner does, with the config's sale running
        // for two more hours and a half minute.
        private static SaleDialog OpenSale()
        {
            // Single requires exactly one sale in the config.
            Sale sale = SaleManager.Instance.Sales.Single();
            sale.Start = DateTime.UtcNow.AddHours(-1);
            // The extra 30 s keeps the timer reading "02:00:" even after a little time has passed.
            sale.End = DateTime.UtcNow.AddHours(2).AddSeconds(30);
            SaleDialog dialog = UI.DialogManager.CreateDialog<SaleDialog>("SaleDialog");
            UI.DialogManager.Queue(dialog, true);
            Runtime.RunFrames(1);
            return dialog;
        }

        [Fact]
        public void TheSaleDialogShowsTheSaleAndItsPackagesCheapestFirstWithTheVIPStackingBadge()
        {
            User user = Begin();
            // 2,000 VIP points put the user in the Platinum tier; the experiment turns on the VIP
            // stacking badge.
            user.GetResource("VIPPoints").Count = 2000;
            RemoteConfig.Experiments["AddsToVIP"] = 1;
            SaleDialog dialog = null;
            var viewed = Events("saleDialogView", () => dialog = OpenSale());

            Assert.Equal("WinterSale", viewed.Single().Data["sale"]);
            Assert.Equal("25%", dialog.PercentageDiscount.text);
            Assert.Contains("SaleText  \"sprite: sale_title_winter\"", Runtime.DumpScreen());
            Assert.StartsWith("02:00:", dialog.SaleTimer.text);
            Assert.True(dialog.EndsInText.gameObject.activeSelf);
            // Platinum adds 30% to the credits.
            Assert.Equal(new[] { "39,000", "104,000", "260,000" }, dialog.CreditAmount.Select(t => t.text));
            // Buttons show the price 25% off, e.g. 4.99 × 0.75 = 3.7425 shown as $3.74; the
            // credits above are the sale packages' 30,000, 80,000 and 200,000 raised by Platinum's
            // 30%.
            Assert.Equal(new[] { "WAS $1.99", "WAS $4.99", "WAS $9.99" }, dialog.WasCost.Select(t => t.text));
            Assert.Equal(new[] { "$1.49", "$3.74", "$7.49" }, dialog.PurchaseButtons.Select(b => b.GetComponent<GenericButton>().Label.text));
            // Only the first two packages show a VIP point line.
            Assert.Equal(new[] { true, true, false }, dialog.VIPPointText.Select(t => t.gameObject.activeSelf));
            Assert.Equal(new[] { "+2 VIP", "+5 VIP" }, dialog.VIPPointText.Take(2).Select(t => t.text));
            Assert.True(dialog.VIPStacking.activeSelf);
            Assert.Equal("30% CREDITS", dialog.VIPStackingAmount.text);
            Assert.Contains("VIPStackingIcon  \"sprite: Platinum\"", Runtime.DumpScreen());

            // Without the experiment, or in the first tier, there is no badge.
            dialog.CloseButton.SimulateClick();
            // Switches the experiment off before reopening the dialog, which then has no badge.
            RemoteConfig.Experiments["AddsToVIP"] = 0;
            Assert.False(OpenSale().VIPStacking.activeSelf);
        }

        [Fact]
        public void TheSaleDialogPollsTheTimeEverySecondAndClosesOnceTheSaleEndsAndCloseLogsTheCancel()
        {
            Begin();
            SaleDialog dialog = OpenSale();
            int closed = 0;
            dialog.OnClosed += () => closed++;
            // With 90 s left, one polled second later the timer shows under two minutes.
            SaleManager.Instance.Sales[0].End = DateTime.UtcNow.AddSeconds(90);
            Runtime.RunFor(1f);
            Assert.StartsWith("00:01:", dialog.SaleTimer.text);

            // Once the end time has passed, the next poll closes the dialog and raises OnClosed
            // once.
            SaleManager.Instance.Sales[0].End = DateTime.UtcNow;
            Runtime.RunFor(1f);
            Assert.True(dialog == null);
            Assert.Equal(1, closed);

            dialog = OpenSale();
            // Closing by hand logs a cancel event naming the sale.
            var cancelled = Events("saleDialogCancel", () => dialog.CloseButton.SimulateClick());
            Assert.Equal("WinterSale", cancelled.Single().Data["sale"]);
            Assert.True(dialog == null);
        }

        [Fact]
        public void ASaleButtonBuysItsPackageThroughTheExecutorAndItsCloseClosesTheSale()
        {
            User user = Begin();
            IAP.PurchasesSucceed = true;
            SaleDialog dialog = OpenSale();
            int completed = 0;
            // Initialize registers the callback that runs when a purchase from the dialog
            // completes.
            dialog.Initialize(() => completed++);
            var purchase = Events("purchase", () =>
            {
                dialog.PurchaseButtons[0].SimulateClick();
                Runtime.RunFrames(1);
            });

            // The source is the sale dialog and the detail is the sale's name.
            Assert.Equal(("slots.sale.199", "saleDialog", "WinterSale"), ((string)purchase.Single().Data["sku"], (string)purchase.Single().Data["source"], (string)purchase.Single().Data["detail"]));
            // A new user has no VIP bonus, so the 1.99 sale package adds exactly 30,000.
            Assert.Equal(100000 + 30000, user.Credits);
            Assert.Equal(1, completed);
            // The sale dialog is hidden while the celebration shows; closing the celebration then
            // destroys it.
            Assert.False(dialog.gameObject.activeSelf);
            Shown<PurchaseExecutor>().CelebrationDialog.CloseButton.SimulateClick();
            Assert.True(dialog == null);
        }
    }
}
