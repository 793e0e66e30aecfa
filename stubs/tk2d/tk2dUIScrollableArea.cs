// Stand-in for the 2D Toolkit UI kit: a scrolling area, holding its content object, content length and page size.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;

    public float ContentLength { get; set; }

    public float PageSize { get; set; }

#pragma warning disable 67 // Nothing scrolls by itself here, so no page is ever landed on.
    public event Action<int> OnPageLanded;
#pragma warning restore 67
}
