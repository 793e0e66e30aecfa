// Stand-in for the 2D Toolkit UI kit: a toggle, holding whether it is on.
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    public bool IsOn { get; set; }
}
