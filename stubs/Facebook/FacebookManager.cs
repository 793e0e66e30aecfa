// Stand-in for the social sign-in service: no one is signed in; a test or the host sets the user, friends and requests, and the calls hand those back.
using System;
using System.Collections.Generic;

public class FacebookManager
{
    private static FacebookManager s_instance;

    public static FacebookManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new FacebookManager();
            }
            return s_instance;
        }
    }

    public FBUser LocalUser { get; set; }

    public List<FBRequest> Requests { get; set; } = new List<FBRequest>();

    public List<FBUser> AppFriends { get; set; } = new List<FBUser>();

    public List<FBUser> NonAppFriends { get; set; } = new List<FBUser>();

    // There is no server to refresh from, so the set requests come back either way.
    public void GetRequests(Action<List<FBRequest>> callback, bool forceRefresh)
    {
        callback(Requests);
    }

    // Loading the signed-in user fills in its friends, those who play, when none are cached.
    public void LoadRemoteOrCachedUser(Action<FBUser> callback)
    {
        if (LocalUser != null && LocalUser.Friends == null)
        {
            LocalUser.Friends = new List<FBUser>(AppFriends);
        }
        callback(LocalUser);
    }

    public void GetAppFriends(Action<List<FBUser>> callback)
    {
        callback(AppFriends);
    }

    public void GetNonAppFriends(Action<List<FBUser>> callback)
    {
        callback(NonAppFriends);
    }
}
