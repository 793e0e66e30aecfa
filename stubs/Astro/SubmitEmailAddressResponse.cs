// Stand-in for the game server SDK (Astro): the answer to SubmitEmailAddressRequest.
namespace Astro.Api.Responses
{
    public class SubmitEmailAddressResponse : IAstroResponse
    {
    }
}
