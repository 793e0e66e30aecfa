using System;
using UnityEngine;

namespace Game.Tests.Game.Dialogs
{
    /// <summary>
    /// Builds dialog prefabs as registered resources and opens dialogs from them the way the game
    /// does: CreateDialog, the dialog's own set-up call, then Queue.
    /// </summary>
    public static class DialogPrefabs
    {
        // A prefab's root, registered under name before its component is added, so nothing wakes.
        public static T Register<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            Runtime.RegisterResource(name, go);
            return go.AddComponent<T>();
        }

        // An empty child object.
        public static Transform Node(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.transform;
        }

        // A child holding a T; parented before the component is added, so a prefab's child stays asleep.
        public static T Child<T>(Component parent, string name) where T : Component
        {
            return Node(parent, name).gameObject.AddComponent<T>();
        }

        public static tk2dTextMesh Text(Component parent, string name, string text = "")
        {
            tk2dTextMesh mesh = Child<tk2dTextMesh>(parent, name);
            mesh.text = text;
            return mesh;
        }

        public static T Open<T>(UILogic ui, string prefab, Action<T> setUp = null) where T : DialogView
        {
            T dialog = ui.DialogManager.CreateDialog<T>(prefab);
            setUp?.Invoke(dialog);
            ui.DialogManager.Queue(dialog, false);
            return dialog;
        }

        // The button of that name on the screen, clicked.
        public static void Click(string name)
        {
            Runtime.Find(name).GetComponent<tk2dUIItem>().SimulateClick();
        }
    }
}
