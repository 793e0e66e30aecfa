// Stand-in for the social sign-in service: a request (gift) sent to the player.
public class FBRequest
{
    // The sender's user id; null when the service does not say who sent it.
    public string FromId { get; set; }
}
