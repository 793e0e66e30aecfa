using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for plain classes, and runs actions queued from other threads (such as SDK
/// callbacks) on the main thread at the next Update. Created on first use and kept across scenes.
/// </summary>
public class UnityRunner : MonoBehaviour
{
	private static UnityRunner s_instance;

	private readonly Queue<Action> m_actions = new Queue<Action>();

	public static UnityRunner Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("UnityRunner");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<UnityRunner>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	public void QueueAction(Action action)
	{
		lock (m_actions)
		{
			m_actions.Enqueue(action);
		}
	}

	void Update()
	{
		Action[] actions;
		lock (m_actions)
		{
			actions = m_actions.ToArray();
			m_actions.Clear();
		}
		foreach (Action action in actions)
		{
			action();
		}
	}
}
