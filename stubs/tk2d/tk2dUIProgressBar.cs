// Stand-in for the 2D Toolkit UI kit: a progress bar, holding its value (0 to 1).
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    public float Value { get; set; }
}
