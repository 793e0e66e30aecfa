using System;
using System.Linq;
using Engine;
using UnityEngine;

namespace Game.Tests.Game.Lobby
{
    /// <summary>
    /// Opens the lobby as the host does: the host's scenes and prefabs, the boot scene, the shipped
    /// config, and the saved user, which the test may change first.
    /// </summary>
    public static class LobbyTestSupport
    {
        public static LobbyLogic OpenLobby(Action<User> prepare = null)
        {
            User user = GameTestSupport.Start();
            prepare?.Invoke(user);
            UserManager.Instance.Save(true);
            Program.RegisterScenesAndPrefabs();
            Runtime.LoadScene("Boot");
            Runtime.RunFrames(5);
            return UnityEngine.Object.FindObjectOfType<LobbyLogic>();
        }

        /// <summary>Loads the lobby scene again, as the lobby buttons do.</summary>
        public static LobbyLogic ReloadLobby()
        {
            Application.LoadLevelAsync("Lobby1");
            Runtime.RunFrames(3);
            return UnityEngine.Object.FindObjectOfType<LobbyLogic>();
        }

        // showing: as when a carousel page has turned to the banner, which takes clicks only then.
        public static void Click(string name, bool showing = false)
        {
            GameObject target = Runtime.Find(name);
            if (showing)
            {
                target.GetComponent<BoxCollider>().enabled = true;
            }
            target.GetComponent<tk2dUIItem>().SimulateClick();
            Runtime.RunFrames(2);
        }

        /// <summary>The screen lines of the objects with that name, trimmed.</summary>
        public static string[] Shown(string name)
        {
            return Runtime.DumpScreen().Split('\n').Select(l => l.Trim()).Where(l => l == name || l.StartsWith(name + " ")).ToArray();
        }
    }
}
