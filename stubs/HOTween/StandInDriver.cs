// Stand-in for the engine-side runner of the stand-in services: a hidden object that steps HOTween tweens and runs the ad SDKs' next-frame callbacks.
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

internal class StandInDriver : MonoBehaviour
{
    private static StandInDriver s_instance;
    private static readonly List<(int Frame, Action Action)> s_later = new List<(int, Action)>();

    // Creates the driver on first use, and again after Runtime.Reset destroyed it; work left
    // from the old world is dropped then.
    internal static void EnsureRunning()
    {
        if (s_instance == null)
        {
            s_later.Clear();
            HOTween.Clear();
            var go = new GameObject("StandInDriver");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<StandInDriver>();
        }
    }

    // Runs the action during the next frame.
    internal static void NextFrame(Action action)
    {
        EnsureRunning();
        s_later.Add((Runtime.Frame, action));
    }

    private void Update()
    {
        HOTween.Step();
        var due = s_later.FindAll(later => later.Frame < Runtime.Frame);
        s_later.RemoveAll(later => later.Frame < Runtime.Frame);
        foreach (var later in due)
        {
            later.Action();
        }
    }
}
