using System.Collections.Generic;
using UnityEngine;

public static class GameObjectEx
{
	/// <summary>
	/// The T components of the object and of all its descendants, inactive ones included, parents
	/// before children.
	/// </summary>
	public static T[] GetAllComponentsInChildren<T>(this GameObject gameObject)
	{
		var found = new List<T>();
		Collect(gameObject.transform, found);
		return found.ToArray();
	}

	private static void Collect<T>(Transform transform, List<T> found)
	{
		T component = transform.gameObject.GetComponent<T>();
		if (component != null)
		{
			found.Add(component);
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			Collect(transform.GetChild(i), found);
		}
	}
}
