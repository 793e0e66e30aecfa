using UnityEngine;
using Engine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Terminal marker state: an ad in the chain is preloaded.
/// </summary>
public class PreloadCompletedAdState : BaseState
{
    public PreloadCompletedAdState()
	{
    }
}
