// Stand-in for the Radical utility library: a child search that also looks inside inactive objects.
using UnityEngine;

public static class Radical
{
    // Depth first: the first descendant with that name, active or not; null when there is none.
    public static Transform FindChildIncludingDeactivated(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildIncludingDeactivated(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
