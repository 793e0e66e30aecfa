// Stand-in for the social sign-in service: a request (gift) sent to the player.
public class FBRequest
{
}
