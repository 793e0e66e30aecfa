/*
 * Preload state bound to the Chartboost listener on AdManager.
 */
using UnityEngine;
using Engine;

public class PreloadChartboostAdState : PreloadAdState
{
    public PreloadChartboostAdState(AdPlacement placement, int index) : base(placement, index, AdManager.Instance.ChartboostListener) { }
}
