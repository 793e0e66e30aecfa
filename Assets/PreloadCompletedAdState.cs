/*
 * Terminal preload state entered after a network reports fill.
 */
using UnityEngine;
using Engine;

public class PreloadCompletedAdState : BaseState
{
    public PreloadCompletedAdState()
	{
    }
}
