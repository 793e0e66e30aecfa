/*
 * Tests the gift dialog, which shows either an inbox of received gift requests or a friend
 * selector for sending gifts. Each test signs in a local user and sets the requests and the
 * playing and non-playing friend lists on FacebookManager. It then builds the cell and dialog
 * prefabs in code and opens the dialog with a callback that adds each opened count to m_opened.
 * Assertions read the active cells, the logged stats events and the user's PendingGiftSends.
 */
using System.Collections.Generic;
using System.Linq;
using Astro;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Dialogs.DialogPrefabs;

namespace Game.Tests.Game.Dialogs
{
    public class FBGiftDialogTests
    {
        // Pictures are on the web, which the stand-in engine cannot reach.
        private static FBUser Ann() => new FBUser { Id = "1", Name = "Ann", ImageUrl = "https://pictures.example/ann.png" };
        private static FBUser Bob() => new FBUser { Id = "2", Name = "Bob", ImageUrl = "https://pictures.example/bob.png" };

        /// <summary>
        /// This is an instance field, and xUnit creates a new instance for each test, so every test
        /// starts from zero.
        /// </summary>
        private int m_opened;

        // Signs the player in with Ann playing and Bob not, and the given gift requests.
        private FBGiftDialog OpenGifts(List<FBUser> cachedFriends, params FBRequest[] requests)
        {
            User user = GameTestSupport.Start();
            // Clearing the events lets Logged see only what this dialog records.
            StatsManager.Instance.Events.Clear();
            FacebookManager fb = FacebookManager.Instance;
            // A null Friends list stands for friends that have not been cached yet.
            // FriendsNotCachedAreLoadedBeforeTheInboxMatchesSenders relies on this.
            fb.LocalUser = new FBUser { Id = "me", Name = "Me", Friends = cachedFriends };
            (fb.Requests, fb.AppFriends, fb.NonAppFriends) = (requests.ToList(), new List<FBUser> { Ann() }, new List<FBUser> { Bob() });

            // The inbox and the selector clone these registered cells. Each field set here is one
            // the dialog fills in for each row.
            FBGiftCell giftCell = Register<FBGiftCell>("FBGiftCell");
            giftCell.Image = Child<tk2dSprite>(giftCell, "Picture");
            (giftCell.Name, giftCell.Reward) = (Text(giftCell, "Name"), Text(giftCell, "Reward"));
            FBFriendCell friendCell = Register<FBFriendCell>("FBFriendCell");
            friendCell.ButtonText = Text(Child<tk2dUIItem>(friendCell, "Send"), "SendText");
            friendCell.Image = Child<tk2dSprite>(friendCell, "Picture");
            friendCell.Name = Text(friendCell, "Name");
            friendCell.Checkbox = Child<tk2dUIToggleButton>(friendCell, "Check");

            FBGiftDialog prefab = Register<FBGiftDialog>("FBGiftDialog");
            prefab.Inbox = Child<FBGiftInbox>(prefab, "Inbox");
            prefab.Inbox.CellPrefab = giftCell;
            prefab.Inbox.OpenGiftsButton = Child<tk2dUIItem>(prefab.Inbox, "OpenGifts");
            prefab.Inbox.SendGiftButton = Child<tk2dUIItem>(prefab.Inbox, "SendGift");
            prefab.Mfs = Child<MFSDialog>(prefab, "Mfs");
            prefab.Mfs.CellPrefab = friendCell;
            prefab.Mfs.SearchBox = Child<tk2dUITextInput>(prefab.Mfs, "Search");
            prefab.Mfs.SendButton = Child<tk2dUIItem>(prefab.Mfs, "SendChecked");
            // Open calls Init before Queue, so the opened-gifts callback is already in place when
            // the dialog shows.
            return Open<FBGiftDialog>(GameTestSupport.CreateUI(), "FBGiftDialog", d => d.Init(count => m_opened += count));
        }

        private static List<T> Cells<T>(Component list) where T : Component
        {
            // Only direct children are checked. Children without a T, such as a button holder, and
            // cells the dialog has deactivated are left out.
            return Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).GetComponent<T>())
                .Where(c => c != null && c.gameObject.activeSelf).ToList();
        }

        private static StatsManager.LoggedEvent Logged(string name)
        {
            // Returns null when nothing of that name was logged, which the Assert.Null checks rely
            // on.
            return StatsManager.Instance.Events.LastOrDefault(e => e.Name == name);
        }

        [Fact]
        public void GiftRequestsShowInTheInboxFromTheirSendersAndOpenCallsBackWithTheCount()
        {
            // The sender with id "1" matches Ann among the cached friends. The sender id "7"
            // matches no one, and the third request has no sender, so both show the fallback name.
            FBGiftDialog dialog = OpenGifts(new List<FBUser> { Ann() }, new FBRequest { FromId = "1" }, new FBRequest { FromId = "7" }, new FBRequest());
            Assert.True(dialog.Inbox.gameObject.activeSelf);
            Assert.False(dialog.Mfs.gameObject.activeSelf);
            Assert.NotNull(Logged("acceptGiftsDialogView"));
            // Ann's picture failed to load, and her cell shows without it.
            List<FBGiftCell> cells = Cells<FBGiftCell>(dialog.Inbox);
            Assert.Equal(new[] { "Ann", "A friend", "A friend" }, cells.Select(c => c.Name.text));
            // Every request shows the same reward.
            Assert.All(cells, c => Assert.Equal("+1,000", c.Reward.text));

            Click("OpenGifts");
            // Opening all three requests adds 3 to m_opened through the callback.
            Assert.Equal(3, m_opened);
            // Opened requests are removed from the inbox.
            Assert.Empty(Cells<FBGiftCell>(dialog.Inbox));
            dialog.Close();
            Assert.NotNull(Logged("acceptGiftsDialogCancel"));
            Assert.True(dialog == null);
        }

        [Fact]
        public void FriendsNotCachedAreLoadedBeforeTheInboxMatchesSenders()
        {
            // Ann's name resolves even though LocalUser.Friends is null, so the dialog must load
            // friends before it matches senders.
            FBGiftDialog dialog = OpenGifts(null, new FBRequest { FromId = "1" });
            Assert.Equal(new[] { "Ann" }, Cells<FBGiftCell>(dialog.Inbox).Select(c => c.Name.text));
        }

        [Fact]
        public void WithNoGiftsTheFriendSelectorOpensAndSendsGiftsToPickedFriends()
        {
            FBGiftDialog dialog = OpenGifts(new List<FBUser> { Ann() });
            // PendingGiftSends is cleared, and after one frame the dialog must have created it
            // again.
            UserManager.Instance.User.PendingGiftSends = null;
            Runtime.RunFrames(1);
            Assert.NotNull(UserManager.Instance.User.PendingGiftSends);
            // With no requests, the selector shows instead of the inbox.
            Assert.False(dialog.Inbox.gameObject.activeSelf);
            Assert.True(dialog.Mfs.gameObject.activeSelf);
            StatsManager.LoggedEvent view = Logged("sendGiftsDialogView");
            // Playing friends come from AppFriends and suggested ones from NonAppFriends, both
            // logged by id.
            Assert.Equal(new[] { "1" }, (List<string>)view.Data["playingfriends"]);
            Assert.Equal(new[] { "2" }, (List<string>)view.Data["suggestedFriends"]);
            List<FBFriendCell> cells = Cells<FBFriendCell>(dialog.Mfs);
            // The button label depends on whether the friend already plays: Ann gets SEND GIFT and
            // Bob gets SEND INVITE.
            Assert.Equal(new[] { "Ann SEND GIFT", "Bob SEND INVITE" }, cells.Select(c => c.Name.text + " " + c.ButtonText.text));

            // The search matches "bo" to Bob across letter case, after one frame. Clearing the box
            // brings both rows back.
            dialog.Mfs.SearchBox.Text = "bo";
            Runtime.RunFrames(1);
            Assert.Equal(new[] { "Bob" }, Cells<FBFriendCell>(dialog.Mfs).Select(c => c.Name.text));
            dialog.Mfs.SearchBox.Text = "";
            Runtime.RunFrames(1);

            // cells was captured before the search. Clicking Ann's own row button sends to her
            // alone.
            cells[0].GetComponentInChildren<tk2dUIItem>().SimulateClick();
            Assert.Equal(new[] { "1" }, UserManager.Instance.User.PendingGiftSends.Keys);
            // The keys are sorted before comparing, because dictionary key order is not assured.
            cells[1].Checkbox.IsOn = true;
            Click("SendChecked");
            Assert.Equal(new[] { "1", "2" }, UserManager.Instance.User.PendingGiftSends.Keys.OrderBy(k => k));
            // After a checked send the selector has no active rows left.
            Assert.Empty(Cells<FBFriendCell>(dialog.Mfs));
            dialog.Close();
            Assert.NotNull(Logged("sendGiftsDialogCancel"));
        }

        [Fact]
        public void ClaimableGiftsOpenTheInboxAndSendGiftMovesToTheSelector()
        {
            // Static shared state, set to Authenticated here and reset in finally so that later
            // tests start unauthenticated.
            RocketNetwork.AuthenticationState = RocketNetwork.State.Authenticated;
            try
            {
                FBGiftDialog dialog = OpenGifts(new List<FBUser>());
                Assert.True(dialog.Inbox.gameObject.activeSelf);
                Assert.Null(Logged("sendGiftsDialogView"));
                Click("OpenGifts");
                // With no requests to open, m_opened stays at zero.
                Assert.Equal(0, m_opened);

                Click("SendGift");
                Assert.False(dialog.Inbox.gameObject.activeSelf);
                Assert.True(dialog.Mfs.gameObject.activeSelf);
                Assert.NotNull(Logged("sendGiftsDialogView"));
                // Both Ann and Bob are listed, from the app and non-app lists, even though the
                // cached friends list is empty.
                Assert.Equal(2, Cells<FBFriendCell>(dialog.Mfs).Count);
            }
            finally
            {
                RocketNetwork.AuthenticationState = RocketNetwork.State.NotAuthenticated;
            }
        }
    }
}
