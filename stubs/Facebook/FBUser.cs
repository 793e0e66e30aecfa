// Stand-in for the social sign-in service: a player's profile.
using System.Collections.Generic;

public class FBUser
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string ImageUrl { get; set; }

    public List<FBUser> Friends { get; set; }
}
