using System;
using System.IO;
using Engine;
using UnityEngine;

namespace Game.Tests.Game
{
    /// <summary>
    /// Starts each game-side test the way the game starts: a fresh stand-in engine, billing that
    /// answers unpaid with no leftover store purchases, the shipped config.txt loaded from disk,
    /// and a new user created from its starting values.
    /// </summary>
    public static class GameTestSupport
    {
        public static User Start()
        {
            IAP.PurchasesSucceed = false;
            IAP.androidPurchasedItems.Clear();
            Runtime.Reset();
            GameConfig.Instance = null;
            new RemoteConfig().LoadFromDisk();
            return UserManager.Instance.LoadOrCreateUser();
        }

        /// <summary>A UI root with its DialogManager, as the lobby and machine scenes have.</summary>
        public static UILogic CreateUI()
        {
            return new GameObject("UI").AddComponent<UILogic>();
        }

        /// <summary>What the game wrote to its log while the action ran.</summary>
        public static string Logged(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }
}
