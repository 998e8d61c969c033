using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the host on a fresh PlayerPrefs file, as a new player would.</summary>
    public abstract class Play : IDisposable
    {
        protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs");
        protected GameHost host;

        protected Play() { host = new GameHost(prefsPath, seed: 7); }

        /// <summary>Quits and starts the program again on the same PlayerPrefs file.</summary>
        protected void Restart()
        {
            host.Quit();
            host = new GameHost(prefsPath, seed: 7);
        }

        /// <summary>Enters the Game scene with the tutorial already seen.</summary>
        protected GameSceneDirector StartGame()
        {
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_TUTORIAL, 1);
            host.Run("click play");
            return GameSceneDirector.instance;
        }

        /// <summary>Saves column x holding the given cards from row 0 down.</summary>
        protected static void Column(int x, params int[] values)
        {
            for (int y = 0; y < values.Length; y++)
            {
                PlayerPrefs.SetInt((8 * x + y).ToString(), values[y]);
                PlayerPrefs.SetInt((8 * x + y) + "active", 1);
            }
        }

        protected static void Hand(int drawn, int next, int drawnType = 0, int nextType = 0)
        {
            PlayerPrefs.SetInt("hand1", drawn);
            PlayerPrefs.SetInt("hand0", next);
            PlayerPrefs.SetInt("hand1type", drawnType);
            PlayerPrefs.SetInt("hand0type", nextType);
        }

        /// <summary>What the game logs while the action runs.</summary>
        protected static string Logged(Action action)
        {
            var log = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(log);
            try { action(); }
            finally { Console.SetError(stderr); }
            return log.ToString();
        }

        public void Dispose() { if (File.Exists(prefsPath)) File.Delete(prefsPath); }
    }
}
