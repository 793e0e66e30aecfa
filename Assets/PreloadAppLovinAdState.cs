using UnityEngine;
using Engine;

/// <summary>
/// This state preloads applovin ads
/// </summary>
public class PreloadAppLovinAdState : PreloadAdState
{
    /// <summary>
    /// Preloads through the AppLovin listener held by AdManager.
    /// </summary>
    public PreloadAppLovinAdState(AdPlacement placement, int index) : base(placement, index, AdManager.Instance.AppLovinListener) { }
}
