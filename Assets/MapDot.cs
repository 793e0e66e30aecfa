using UnityEngine;

/// <summary>
/// A dot on the lobby map standing for a level that has no machine.
/// </summary>
public class MapDot : MonoBehaviour
{
	public int Level;
}
