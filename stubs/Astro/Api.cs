// Stand-in for the game server SDK (AstroCore): the server calls; with no server each one is accepted at once.
using Astro.Api;
using Astro.Api.Requests;
using Astro.Api.Responses;

namespace AstroCore
{
    public static class Api
    {
        public static void SubmitEmailAddress(SubmitEmailAddressRequest request, AstroHandler handler)
        {
            handler.OnSuccess(new SubmitEmailAddressResponse());
        }
    }
}
