// Stand-in for the game server SDK (Astro): a refused or timed-out server call.
namespace Astro.Api.Responses
{
    public class ErrorResponse
    {
    }
}
