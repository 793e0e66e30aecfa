// Stand-in for the 2D Toolkit UI kit: a touchable UI element; the host and tests click it with SimulateClick, and the screen dump marks it "[button]".
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnClick;

    internal override string ScreenText
    {
        get { return "[button]"; }
    }

    // A press and release on the item. As with a touch, an inactive item or one whose collider is
    // disabled is not hit.
    public void SimulateClick()
    {
        Collider collider = GetComponent<Collider>();
        if (!gameObject.activeInHierarchy || (collider != null && !collider.enabled))
        {
            return;
        }
        OnDown?.Invoke();
        OnClick?.Invoke();
    }
}
