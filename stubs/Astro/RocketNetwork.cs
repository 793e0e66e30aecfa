// Stand-in for the game server SDK (Astro): the connection state; with no server the player is never signed in.
using System.Collections.Generic;

namespace Astro
{
    public static class RocketNetwork
    {
        public enum State
        {
            NotAuthenticated,
            Authenticated
        }

        // Settable so a test can play a signed-in payer.
        public static State AuthenticationState { get; set; } = State.NotAuthenticated;

        public static bool PayerStatus { get; set; }

        public static List<string> EmailAddresses { get; } = new List<string>();
    }
}
