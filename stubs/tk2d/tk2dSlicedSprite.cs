// Stand-in for the 2D Toolkit UI kit: a nine-sliced sprite, stretched to its dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; }
}
