/*
 * Checks behaviour across scenes as the player sees it: menu and game switching, the banner ad,
 * restoring a saved game, the how-to-play pages, daily puzzle notices, the sound toggle, camera
 * fit, level, stars and the XP bar, and redraw. Banner reads AdManager's private adView field by
 * reflection. Its Unity object truth value shows whether a live banner exists.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests : Play
    {
        static object Banner() => typeof(AdManager).GetField("adView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AdManager.instance);

        /// <summary>
        /// Flattens the two-dimensional card array. The result is true only when no slot is
        /// visible.
        /// </summary>
        static bool BoardEmpty(GameSceneDirector d) => d.cards.Cast<Card>().All(c => !c.visible);

        [Fact]
        public void MenuStopsBannerAndNewGameReloadsAClearedBoard()
        {
            StartGame();
            host.Run("drag 0");
            Assert.True((AudienceNetwork.AdView)Banner());

            string menu = null;
            // Going to the menu does not initialise the monetization SDK again, and it removes the
            // banner.
            Assert.DoesNotContain("Initialized Monetization SDK", Logged(() => menu = host.Run("click menu")));
            Assert.Equal("Menu", host.SceneName);
            Assert.False((AudienceNetwork.AdView)Banner());
            // Once a game exists, the menu offers a new game.
            Assert.Contains("[new game]", menu);

            host.Run("click new game");
            Assert.Equal("Game", host.SceneName);
            Assert.True(BoardEmpty(GameSceneDirector.instance));
            Assert.Contains("Score: 0 ", host.Screen());
        }

        [Fact]
        public void QuitAndStartAgainRestoresTheSavedGame()
        {
            Column(1, 1024);
            Hand(1024, 2);
            // Sound is switched off on the menu first, so the restore also covers that setting.
            host.Run("click sound");
            StartGame();
            host.Run("wait 6");
            // The drawn 1024 on the 1024 in column 1 makes 2048, which unlocks one puzzle letter.
            host.Run("drag 1");
            host.Run("wait 3");
            host.Run("drag 0");
            host.Run("drag discard");
            string before = host.Run("wait 1");
            Assert.Contains("Score: 100 ", before);
            Assert.Contains("Discards used: 1/2", before);
            Assert.Equal(1, GameSceneDirector.instance.dailyPuzzle.lettersUnlocked);

            Restart();
            Assert.Contains("[sound off]", host.Screen());
            Assert.True(AudioListener.pause);
            string after = host.Run("click play");
            // Only the screen text before the Undo field has to match between the session before
            // the restart and the one after it.
            Func<string, string> saved = s => s.Substring(0, s.IndexOf("   Undo"));
            Assert.Equal(saved(before), saved(after));
            Assert.DoesNotContain("Tutorial", after);
            Assert.True(AudioListener.pause);
        }

        [Fact]
        public void HowToPlayPagesAndGotItMarksTutorialSeen()
        {
            GameSceneDirector d = StartGame();
            Assert.Contains("How to play, page 1", host.Run("click how to play"));
            Assert.Contains("page 2", host.Run("click next"));
            Assert.Contains("page 1", host.Run("click back"));
            host.Run("click next");
            string last = host.Run("click next");
            Assert.Contains("page 3", last);
            Assert.Contains("[got it]", last);
            // Reaching the last page does not mark the tutorial as seen; only "got it" does.
            Assert.False(d.hasSeenTutorial);

            host.Run("click got it");
            Assert.DoesNotContain("How to play, page", host.Run("wait 1"));
            Assert.True(d.hasSeenTutorial);
        }

        [Fact]
        public void DailyPuzzleTellsHowItWorksOrSolvedAndANewDayDrawsAWord()
        {
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLE, "merge");
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS, "me___");
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS, 0);
            // A half-solved word from yesterday: entering the game draws a new blank word and
            // sends a notice once it is shown.
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED, DateTime.Today.AddDays(-1).ToBinary().ToString());
            StartGame();
            string ready = host.Run("wait 5.5");
            Assert.Contains("Daily puzzle: _ _ _ _ _", ready);
            Assert.Contains("Notification: Your Daily Puzzle is ready!", ready);
            Assert.Equal(DateTime.Today.ToBinary().ToString(), PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED));

            Assert.Contains("Notification: Reach 2048 to solve the daily puzzle", host.Run("click daily puzzle"));

            // After the status is saved as solved and the scene is entered again, the puzzle
            // button gives the solved notice.
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS, 1);
            host.Run("click menu");
            host.Run("click play");
            Assert.Contains("Notification: You have solved today's puzzle!", host.Run("click daily puzzle"));
        }

        [Fact]
        public void SoundButtonTogglesAndSaves()
        {
            // Each toggle pauses or resumes AudioListener and saves 0 or 1.
            string off = host.Run("click sound");
            Assert.Contains("[sound off]", off);
            Assert.True(AudioListener.pause);
            Assert.True(PlayerPrefs.HasKey(GameManager.PLAYERPREFS_ID_AUDIO_ENABLED));
            Assert.Equal(0, PlayerPrefs.GetInt(GameManager.PLAYERPREFS_ID_AUDIO_ENABLED));

            Assert.Contains("[sound on]", host.Run("click sound"));
            Assert.False(AudioListener.pause);
            Assert.Equal(1, PlayerPrefs.GetInt(GameManager.PLAYERPREFS_ID_AUDIO_ENABLED));
        }

        [Fact]
        public void BannerIsRequestedAndRefreshedAndCameraFitsTheScreen()
        {
            GameSceneDirector d = StartGame();
            Assert.Contains("Status: Banner loaded", host.Screen());
            // The top of the body rect sits 50 of 1920 screen pixels below the full height.
            Assert.Equal(1 - 50f / 1920, d.bodyRect.anchorMax.y, 4);
            object first = Banner();
            host.Run("wait 20");
            Assert.Same(first, Banner());
            host.Run("wait 10");
            // The banner object stays the same through 20 seconds and has been replaced by 30
            // seconds.
            Assert.NotSame(first, Banner());
            Assert.True((AudienceNetwork.AdView)Banner());
            Assert.Equal(5f, Camera.main.orthographicSize);

            host.Run("click menu");
            try
            {
                // Screen resolution is static, so the finally block restores it for later tests.
                // At 900x1920 the camera size grows from 5 to 5.6.
                UnityEngine.Screen.SetResolution(900, 1920, true);
                host.Run("click play");
                Assert.Equal(5.6f, Camera.main.orthographicSize);
            }
            finally { UnityEngine.Screen.SetResolution(1080, 1920, true); }
        }

        [Fact]
        public void LevelStarsAndExperienceBarProgress()
        {
            StartGame();
            LevelProgressBar level = host.scenes.levelProgressBar;
            float scale = level.transform.localScale.x;
            // 150 XP reaches level 2 with 50 left over, as the saved values below show.
            level.GiveXP(150);
            host.Frames(1);
            Assert.Equal("2", level.currentLevelText.text);
            Assert.Equal("3", level.nextLevelText.text);
            // The level display changes scale for a moment and is back at its first scale within a
            // second.
            host.Frames(12);
            Assert.NotEqual(scale, level.transform.localScale.x);
            host.Run("wait 1");
            Assert.Equal(scale, level.transform.localScale.x);
            level.SaveProgress();
            Assert.Equal(2, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_LEVEL));
            Assert.Equal(50, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_XP));

            // Stars stop at 5, and calls past that limit change nothing.
            for (int i = 0; i < 4; i++) host.scenes.stars.AddStar();
            Assert.Contains("Stars: 4/5", host.Screen());
            host.scenes.stars.AddStar();
            host.scenes.stars.AddStar();
            Assert.Contains("Stars: 5/5", host.Screen());
            Assert.Equal(5, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_STARS));

            ExperienceBar bar = host.scenes.experienceBar;
            bar.StartCoroutine(bar.ExperienceAnim(29));
            host.Run("wait 1");
            Assert.Equal(71, bar.bSize);
            bar.StartCoroutine(bar.ExperienceAnim(10));
            host.Run("wait 1");
            Assert.Equal(90, bar.bSize);
            bar.StartCoroutine(bar.ExperienceAnim(100));
            host.Run("wait 2");
            Assert.Equal(100, bar.bSize);
        }

        [Fact]
        public void RedrawReloadsTheSavedBoardAndPlayClearsIt()
        {
            GameSceneDirector d = StartGame();
            host.Run("drag 0");
            host.Run("drag 1");
            int saved = d.cards[0, 0].GetCardValue();
            d.cards[0, 0].SetCardValue(saved * 4);
            d.cards[1, 0].SetVisible(false);

            // Redraw reloads the board from PlayerPrefs, so the in-memory changes above are
            // replaced by the saved state.
            host.Run("tap redraw");
            Assert.Equal(saved, d.cards[0, 0].GetCardValue());
            Assert.True(d.cards[1, 0].visible);

            // Play from this scene leaves every slot empty.
            host.Run("tap play");
            Assert.True(BoardEmpty(d));
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
