// Stand-in for the 2D Toolkit UI kit: a touchable UI element; the host and tests click it with SimulateClick, and the screen dump marks it "[button]", or "[button, off]" when its collider is disabled.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnClick;

    // "[button, off]" while its collider is disabled, as on a carousel page not showing.
    internal override string ScreenText
    {
        get
        {
            Collider collider = GetComponent<Collider>();
            return collider != null && !collider.enabled ? "[button, off]" : "[button]";
        }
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
