/*
 * Preload state bound to the AdMob listener on AdManager.
 */
using UnityEngine;
using Engine;


public class PreloadAdmobAdState : PreloadAdState
{
    public PreloadAdmobAdState(AdPlacement placement, int index) : base(placement, index, AdManager.Instance.AdmobListener) { }
}
