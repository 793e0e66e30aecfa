// Stand-in for the game server SDK (Astro): the request that registers the player's e-mail address.
namespace Astro.Api.Requests
{
    public class SubmitEmailAddressRequest
    {
        public string Email { get; set; }
    }
}
