// Stand-in for the 2D Toolkit UI kit: a text field, holding its text; the screen dump shows the text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    public string Text { get; set; } = string.Empty;

    internal override string ScreenText
    {
        get { return string.IsNullOrEmpty(Text) ? null : Text; }
    }

    // Ends editing; there is no cursor or keyboard to put away.
    public void InputDeselected()
    {
    }
}
