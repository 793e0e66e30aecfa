using System;
using System.IO;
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

        /// <summary>A file:// address of a PNG header of that size, which the stand-in's WWW reads as an image.</summary>
        public static string ImageUrl(int width = 64, int height = 32)
        {
            byte[] png = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(png, 16);
            BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(png, 20);
            string path = Path.Combine(Path.GetTempPath(), "lobby-test-" + width + "x" + height + ".png");
            File.WriteAllBytes(path, png);
            return "file://" + path;
        }
    }
}
