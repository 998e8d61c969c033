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

        public void Dispose() { if (File.Exists(prefsPath)) File.Delete(prefsPath); }
    }
}
