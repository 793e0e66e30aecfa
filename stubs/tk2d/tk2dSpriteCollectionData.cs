// Stand-in for the 2D Toolkit UI kit: a sprite collection, known by its sprite names.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData
{
    private readonly string[] m_spriteNames;

    private tk2dSpriteCollectionData(string[] spriteNames)
    {
        m_spriteNames = spriteNames;
    }

    // One sprite per name, cut from the texture at the matching region and anchor.
    public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
    {
        return new tk2dSpriteCollectionData((string[])names.Clone());
    }

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        int id = Array.IndexOf(m_spriteNames, name);
        return id >= 0 ? id : defaultValue;
    }
}
