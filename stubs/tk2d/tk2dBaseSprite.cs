// Stand-in for the 2D Toolkit UI kit: what every sprite holds (its sprite name, colour, scale, sorting order); the screen dump shows the sprite name.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    private string m_spriteName;

    public Color color { get; set; } = Color.white;

    public Vector3 scale { get; set; } = new Vector3(1f, 1f, 1f);

    public int SortingOrder { get; set; }

    internal override string ScreenText
    {
        get { return m_spriteName == null ? null : "sprite: " + m_spriteName; }
    }

    public void SetSprite(string spriteName)
    {
        m_spriteName = spriteName;
    }

    public void SetSprite(tk2dSpriteCollectionData collection, string spriteName)
    {
        SetSprite(spriteName);
    }
}
