// Stand-in for the 2D Toolkit UI kit: a text mesh, holding its text and colours; the screen dump shows its text.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = string.Empty;

    public Color color { get; set; } = Color.white;

    // The bottom colour of a gradient.
    public Color color2 { get; set; } = Color.white;

    internal override string ScreenText
    {
        get { return string.IsNullOrEmpty(text) ? null : text; }
    }

    // Builds the mesh from the text; nothing is drawn here.
    public void Commit()
    {
    }
}
