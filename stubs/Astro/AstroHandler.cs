// Stand-in for the game server SDK (Astro): the callbacks a server call answers through.
using System;
using Astro.Api.Responses;

namespace Astro.Api
{
    public class AstroHandler
    {
        internal readonly Action<IAstroResponse> OnSuccess;

        // With no server a call never fails or times out, so only the success callback is kept.
        public AstroHandler(Action<IAstroResponse> onSuccess, Action<ErrorResponse> onFailure, Action<ErrorResponse> onTimeout)
        {
            OnSuccess = onSuccess;
        }
    }
}
