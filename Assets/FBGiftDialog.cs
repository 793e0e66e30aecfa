/*
 * Picks between two panels of the gift dialog: the inbox of received gift requests and the MFS
 * panel for sending gifts. Init fetches pending requests from FacebookManager. When there are none
 * and CanGetGiftFromRocket returns false, it shows MFS; otherwise it fills the inbox, loading the
 * local user's friends first if they are not cached. The inbox is given OnSendGift so it can
 * switch over to MFS, and each time MFS is shown the friend lists are logged. Close reports which
 * panel was open.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using System.Linq;

public class FBGiftDialog : DialogView
{
    public MFSDialog Mfs;
    public FBGiftInbox Inbox;
    private Action<int> OnGiftOpened;

    public void Start()
    {
        // Guarantees later code can add to PendingGiftSends without a null check.
        if ( UserManager.Instance.User.PendingGiftSends == null )
        {
			UserManager.Instance.User.PendingGiftSends = new Dictionary<string, DateTime> ();
        }
    }

    public void Init(Action<int> onGiftOpened)
    {
        this.OnGiftOpened = onGiftOpened;
        FacebookManager.Instance.GetRequests(
            delegate(List<FBRequest> requests)
            {
                // A null result is treated as an empty list, so it can lead to the MFS branch.
                if (requests == null)
                {
                    requests = new List<FBRequest>();
                }

                // Check if no gifts are available
                bool canGetGifts = UserManager.Instance.CanGetGiftFromRocket();
                // The inbox is shown if either a request exists or a gift can still be collected,
                // even with zero requests.
                if (!canGetGifts && requests.Count == 0)
                {
                    MFSOpenStats();

                    // Show MFS
                    if (Inbox != null && Inbox.gameObject != null)
                    {
                        Inbox.gameObject.SetActive(false);
                    }

                    if (Mfs == null || Mfs.gameObject == null)
                    {
                        return;
                    }

                    Mfs.gameObject.SetActive(true);
                    Mfs.Init(); 
                }
                else
                {
                    // Show view gifts
                    if (Inbox == null || Inbox.gameObject == null)
                    {
                        return;
                    }

                    Inbox.gameObject.SetActive(true);
                    Inbox.ClearDisplay();

                    StatsManager.Instance.QuickEvent("acceptGiftsDialogView");

                    // Get friends from the facebook manager instance. If they aren't already loaded load them first
                    if (FacebookManager.Instance.LocalUser == null || FacebookManager.Instance.LocalUser.Friends == null)
                    {
                        // The inbox is filled only after the user loads and only if friends came
                        // back; otherwise it stays cleared.
                        FacebookManager.Instance.LoadRemoteOrCachedUser(
                            delegate(FBUser user)
                            {
                                if (Inbox != null && Inbox.gameObject != null && user != null && user.Friends != null)
                                {
                                    Inbox.Populate(requests, user.Friends, OnSendGift, OnGiftOpened);
                                }
                            }
                        );
                    }
                    else
                    {
                        Inbox.Populate(requests, FacebookManager.Instance.LocalUser.Friends, OnSendGift, OnGiftOpened);
                    }

                    // Hide MFS
                    if (Mfs != null && Mfs.gameObject != null)
                    {
                        Mfs.gameObject.SetActive(false);
                    }
                }
            },
            true
        );
    }

    private void MFSOpenStats()
    {
        // The calls are nested so both friend lists are ready together; if either comes back null,
        // nothing is logged.
        FacebookManager.Instance.GetAppFriends(delegate(List<FBUser> appFriends) 
        {  
            FacebookManager.Instance.GetNonAppFriends(delegate(List<FBUser> nonAppFriends) 
             {  
                 if (appFriends == null || nonAppFriends == null)
                 {
                     return;
                 }

                 List<string> appFriendsIds = appFriends.Select(f => f.Id).ToList();
                 List<string> nonAppFriendsIds = nonAppFriends.Select(f => f.Id).ToList();

                 StatsManager.Instance.LogEvent("sendGiftsDialogView", new Dictionary<string, object> 
                 { 
                     { "playingfriends",  appFriendsIds},
                     { "suggestedFriends", nonAppFriendsIds}
                 });
             }
           );
        });
    }

    /// <summary>
    /// Passed to the inbox; unlike Init, it uses Inbox and Mfs without null checks.
    /// </summary>
    private void OnSendGift()
    {
        MFSOpenStats();

        // Hide the inbox
        Inbox.gameObject.SetActive(false);

        // Show the MFS
        Mfs.gameObject.SetActive(true);
        Mfs.Init();
    }

    public override void Close()
    {
        if (TouchScreenKeyboard.visible)
        {
            // Closes the on-screen keyboard's focus on the search box before the dialog goes away.
            Mfs.SearchBox.InputDeselected();
        }
        // Whichever panel is active decides the event: MFS visible means a send was cancelled,
        // otherwise an accept was.
        StatsManager.Instance.QuickEvent(Mfs.gameObject.activeSelf ? "sendGiftsDialogCancel" : "acceptGiftsDialogCancel");
        base.Close();
    }
}
