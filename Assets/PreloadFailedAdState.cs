/*
 * Terminal preload state entered when the network list runs out.
 */
using UnityEngine;
using Engine;

public class PreloadFailedAdState : BaseState
{
    public PreloadFailedAdState()
	{
    }
}
