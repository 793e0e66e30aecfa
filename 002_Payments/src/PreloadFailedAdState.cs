using UnityEngine;
using Engine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Terminal marker: no network in the chain could preload.
/// </summary>
public class PreloadFailedAdState : BaseState
{
    public PreloadFailedAdState()
	{
    }
}
