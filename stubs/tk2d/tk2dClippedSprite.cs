// Stand-in for the 2D Toolkit UI kit: a sprite showing only the part inside its clip rectangle (0 to 1 of each side).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Rect ClipRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
