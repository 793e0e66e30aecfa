// Stand-in for the game server SDK (Astro): a server answer.
namespace Astro.Api.Responses
{
    public interface IAstroResponse
    {
    }
}
