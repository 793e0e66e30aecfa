using System;
using System.IO;
using Game.Tests.Engine;
using UnityEngine;
using static Game.Tests.Workbook;

namespace Game.Tests.Game.Machine
{
    /// <summary>
    /// The machine scene as the host builds it (UILogic, GameLogic with SimpleMachineView, and
    /// BaseMachineSpecificUI with its texts and the spin button), opened on a test workbook written
    /// where the game looks for the machine's.
    /// </summary>
    public static class MachineScreen
    {
        public const string Name = "ScreenTest";

        /// <summary>The basic test machine (reels of A, bet 10 at level 1) under this screen's name.</summary>
        public static Workbook Book(object[][] rewards = null)
        {
            return TestMachines.Basic(rewards: rewards, machine: new[] { Row("Name", Name) });
        }

        /// <summary>Opens the machine as the lobby does: SlotLoader.LatestMachine, then the scene load; build adds to the scene.</summary>
        public static SimpleMachineView Open(Workbook book, Action<SimpleMachineView> build = null)
        {
            // The boot scene's ad bridge, which AdManager looks up when the machine triggers its ad.
            new GameObject("AdmobCustomEventListener").AddComponent<AdmobCustomEventListener>();
            string path = SimpleMachineView.GetWorkbookPath(Name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
            {
                book.ToStream().CopyTo(file);
            }
            Runtime.RegisterScene(SlotLoader.MachineScene, () =>
            {
                GameTestSupport.CreateUI();
                GameLogic root = new GameObject("Machine").AddComponent<GameLogic>();
                SimpleMachineView view = root.gameObject.AddComponent<SimpleMachineView>();
                view.Root = root;
                BaseMachineSpecificUI ui = new GameObject("MachineUI").AddComponent<BaseMachineSpecificUI>();
                ui.CreditsText = Child<tk2dTextMesh>(ui, "Credits");
                ui.BetText = Child<tk2dTextMesh>(ui, "Bet");
                ui.ChallengeText = Child<tk2dTextMesh>(ui, "Challenge");
                ui.Toaster = Child<tk2dSprite>(ui, "Toaster").gameObject;
                ui.ToasterText = Child<tk2dTextMesh>(ui.Toaster.transform, "ToasterText");
                ui.Toaster.SetActive(false);
                view.SpinButton = Child<tk2dUIItem>(ui, "SpinButton");
                build?.Invoke(view);
            });
            SlotLoader.LatestMachine = Name;
            Application.LoadLevelAsync(SlotLoader.MachineScene);
            Runtime.RunFrames(1);
            return UnityEngine.Object.FindObjectOfType<SimpleMachineView>();
        }

        /// <summary>A prefab root registered under name before its component is added, so that nothing wakes.</summary>
        public static T Prefab<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            Runtime.RegisterResource(name, go);
            return go.AddComponent<T>();
        }

        public static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        /// <summary>The ChallengeDialog prefab that ChallengeManager opens.</summary>
        public static void RegisterChallengeDialog()
        {
            ChallengeDialog dialog = Prefab<ChallengeDialog>("ChallengeDialog");
            dialog.TitleText = Child<tk2dTextMesh>(dialog, "Title");
            dialog.BodyText = Child<tk2dTextMesh>(dialog, "Body");
            dialog.CloseButton = Child<tk2dUIItem>(dialog, "Close");
        }

        public static string Text(string name)
        {
            return Runtime.Find(name).GetComponent<tk2dTextMesh>().text;
        }

        public static void Click(string name)
        {
            Runtime.Find(name).GetComponent<tk2dUIItem>().SimulateClick();
            Runtime.RunFrames(1);
        }
    }
}
