/*
 * Tests single game rules by calling members of the director, input, discard, puzzle and manager
 * directly. Host commands are used only to set up a position or read the screen. Begin enters with
 * an unsolved puzzle dated today. Full builds an eight-card column with a chosen top card.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RuleTests : Play
    {
        // Enters the game with today's puzzle already drawn, so no new-word animation runs.
        GameSceneDirector Begin()
        {
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS, 0);
            // The day is stored as the DateTime.ToBinary text of today, the same form the game
            // writes back, so it counts as the same day.
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED, DateTime.Today.ToBinary().ToString());
            return StartGame();
        }

        /// <summary>
        /// Eight cards fill rows 0 to 7. The alternating 64 and 4 keep any two stacked cards
        /// unequal, and only the top card varies.
        /// </summary>
        static int[] Full(int top) => new[] { 64, 4, 64, 4, 64, 4, 64, top };

        [Fact]
        public void HighScoreIsPlainUpTo100000ThenTruncatedKThenMAndBWithTwoDecimals()
        {
            // 123999 shows as 123K, so thousands are cut off, not rounded.
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_HIGHSCORE, 123999);
            GameSceneDirector d = StartGame();
            Assert.Contains("High score: 123K ", host.Screen());

            Text text = d.highScoreText.GetComponent<Text>();
            // Up to 100000 the value is shown plain. Above that it shows whole thousands with K,
            // up to 1000000 shown as 1000K. Above that it shows millions with two rounded decimals
            // (2345678 gives 2.35M), up to 1000000000 shown as 1000.00M. Beyond that it shows
            // billions (int.MaxValue 2147483647 gives 2.15B).
            var cases = new (int, string)[] {
                (0, "0"), (100000, "100000"), (100001, "100K"), (999999, "999K"), (1000000, "1000K"),
                (1000001, "1.00M"), (2345678, "2.35M"), (1000000000, "1000.00M"), (1500000000, "1.50B"), (int.MaxValue, "2.15B") };
            foreach (var (score, shown) in cases)
            {
                d.highScoreText.SetHighScore(score);
                Assert.Equal(shown, text.text);
            }
        }

        [Fact]
        public void BoardKeysMapToColumnAndRowBothWaysAndTheOverflowRowIsNeverSaved()
        {
            Column(2, 64, 32, 16, 8);
            Column(0, 4);
            GameSceneDirector d = StartGame();

            // FindIndex(column, row) gives 8*column+row, so column 2, row 3 is 19. FindCoord
            // returns row as x and column as y, the reverse order.
            Assert.Equal(19, d.FindIndex(2, 3));
            Assert.Equal(new Vector2(3, 2), d.FindCoord(19));
            // The round trip holds for each saved index 0 to 31, that is, rows 0 to 7 of the four
            // columns.
            for (int i = 0; i < 32; i++)
            {
                Vector2 c = d.FindCoord(i);
                Assert.Equal(i, d.FindIndex((int)c.y, (int)c.x));
            }
            Assert.Equal(8, d.cards[2, 3].GetCardValue());
            Assert.True(d.cards[2, 3].visible && d.cards[0, 0].visible && !d.cards[0, 1].visible && !d.cards[3, 2].visible);
            // The screen prints rows from the top down, with columns side by side and a dot for an
            // empty slot.
            Assert.Contains("       4       .      64       .\n       .       .      32       .", host.Screen());

            // Row 8 is an overflow slot. Even a visible card there is left out of the save, and
            // its index 8*3+8 = 32 lies outside 0 to 31.
            d.cards[3, 8].SetCardValue(2);
            d.cards[3, 8].SetVisible(true);
            d.SaveBoardState();
            Assert.False(PlayerPrefs.HasKey("32") || PlayerPrefs.HasKey("32active"));
            Assert.Equal(8, PlayerPrefs.GetInt("19"));
        }

        [Fact]
        public void OnlyANormalDrawnCardWithNoFreeOrMatchingTopEndsTheGame()
        {
            // Every column is full, with tops of 8, 16, 32 and 64 (8 << x).
            for (int x = 0; x < 4; x++) Column(x, Full(8 << x));
            Hand(2, 2, drawnType: 1);
            GameSceneDirector d = StartGame();
            GameObject over = d.gameOverView.gameObject;

            // A drawn joker never ends the game, and the next check shows the same for a bomb.
            d.CheckForGameOver();
            Assert.False(over.activeSelf);
            d.hand[1].SetCardType(CardType.Bomb);
            d.CheckForGameOver();
            Assert.False(over.activeSelf);

            d.hand[1].SetCardType(CardType.Normal);
            // A normal 32 matches the top of column 2, so play goes on.
            d.hand[1].SetCardValue(32);
            d.CheckForGameOver();
            Assert.False(over.activeSelf);

            d.hand[1].SetCardValue(2);
            // A free top slot in column 3 also prevents game over.
            d.cards[3, 7].SetVisible(false);
            d.CheckForGameOver();
            Assert.False(over.activeSelf);

            d.cards[3, 7].SetVisible(true);
            // Only a normal drawn card that fits no free slot and matches no top ends the game.
            d.CheckForGameOver();
            Assert.Contains("GAME OVER", host.Screen());
        }

        [Fact]
        public void CardOverlapPicksTheSlotAndLockedColumnsOrNothingSendTheCardBack()
        {
            GameSceneDirector d = Begin();
            InputController input = d.inputController;
            // Rects that do not overlap, or that only touch at an edge, give 0. A half overlap on
            // each axis gives the 0.25 area divided by 1.235, whichever order the two rects are
            // passed in.
            Assert.Equal(0f, input.PreIntersect(new Rect(0, 0, 1, 1), new Rect(5, 5, 1, 1)));
            Assert.Equal(0f, input.PreIntersect(new Rect(0, 0, 1, 1), new Rect(1, 0, 1, 1)));
            Assert.Equal(0f, input.PreIntersect(new Rect(0, 0, 1, 1), new Rect(0, 1, 1, 1)));
            Assert.Equal(0.25f / 1.235f, input.PreIntersect(new Rect(0, 0, 1, 1), new Rect(0.5f, 0.5f, 1, 1)), 4);
            Assert.Equal(0.25f / 1.235f, input.PreIntersect(new Rect(0.5f, 0.5f, 1, 1), new Rect(0, 0, 1, 1)), 4);

            string start = host.Screen();
            // A drop over no column leaves the screen unchanged.
            Assert.Equal(start, host.Run("drag none"));
            d.DisableColumn(1);
            // A disabled column rejects the drop, and the same drag is accepted once the column is
            // enabled again.
            Assert.Equal(start, host.Run("drag 1"));
            d.EnableColumn(1);
            Assert.NotEqual(start, host.Run("drag 1"));
            Assert.True(d.cards[1, 0].visible);

            // Let go with only a sliver over column 3: the card goes where the highlight last stood.
            Card card = d.hand[1];
            // Calls the card's mouse handlers by hand: a press, two drags and a release.
            card.gameObject.SendMessage("OnMouseDown");
            Rect over = input.currentHighlightRects[2], sliver = input.currentHighlightRects[3];
            // The first drag lands fully over column 2's highlight, and the second leaves only a
            // sliver over column 3.
            foreach (Vector3 at in new[] { new Vector3(over.x, over.y, 0), new Vector3(sliver.x, sliver.yMax - 0.005f, 0) })
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(at + new Vector3(0.35f, -0.9f, 0));
                card.gameObject.SendMessage("OnMouseDrag");
            }
            card.gameObject.SendMessage("OnMouseUp");
            // The card ends in column 2. Column 0 is still empty because the earlier drop went to
            // column 1.
            Assert.True(d.cards[2, 0].visible);
            Assert.False(d.cards[0, 0].visible);
        }

        /// <summary>
        /// Reads the private interval field by reflection, because no public member exposes it.
        /// </summary>
        static int Interval(GameSceneDirector d) => (int)typeof(GameSceneDirector)
            .GetField("cardsUntilNextBonusCard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);

        [Fact]
        public void ABonusCardComesWhenTheSavedCounterReachesTheIntervalThenCountingRestarts()
        {
            string key = GameSceneDirector.PLAYERPREFS_ID_BONUSCARDPROGRESS;
            // The first game only reveals the interval. After the restart, the saved counter is
            // seeded two short of it.
            int interval = Interval(StartGame());
            Restart();
            PlayerPrefs.SetInt(key, interval - 2);
            GameSceneDirector d = StartGame();
            Assert.Equal(interval, Interval(d));

            // One discard brings the counter to interval-1, and the next card is still normal.
            host.Run("drag discard");
            Assert.Equal(CardType.Normal, d.hand[0].GetCardType());
            Assert.Equal(interval - 1, PlayerPrefs.GetInt(key));

            // Reaching the interval makes the next card a bonus type and restarts the counter at
            // 1, not 0.
            host.Run("drag discard");
            Assert.NotEqual(CardType.Normal, d.hand[0].GetCardType());
            Assert.Equal(1, PlayerPrefs.GetInt(key));

            // A placement moves the bonus card into the drawn slot and counts on to 2.
            host.Run("drag 0");
            Assert.NotEqual(CardType.Normal, d.hand[1].GetCardType());
            Assert.Equal(CardType.Normal, d.hand[0].GetCardType());
            Assert.Equal(2, PlayerPrefs.GetInt(key));
        }

        [Fact]
        public void StoredSoundValueIsOffOnlyForZero()
        {
            string key = GameManager.PLAYERPREFS_ID_AUDIO_ENABLED;
            GameManager manager = GameManager.instance;
            // With no stored key, sound is on.
            Assert.True(manager.GetAudioEnabledStatus());
            // Only 0 means off. Any other value, including 2 and -1, means on.
            foreach (var (stored, on) in new[] { (0, false), (1, true), (2, true), (-1, true) })
            {
                PlayerPrefs.SetInt(key, stored);
                Assert.Equal(on, manager.GetAudioEnabledStatus());
            }
            // The stored value is read again at launch, so the menu button shows it after a
            // restart.
            PlayerPrefs.SetInt(key, 3);
            Restart();
            Assert.Contains("[sound on]", host.Screen());
            PlayerPrefs.SetInt(key, 0);
            Restart();
            Assert.Contains("[sound off]", host.Screen());
        }

        [Fact]
        public void TwoDiscardsAtMostAndTappingBeforeTheLimitPlaysNoVideo()
        {
            GameSceneDirector d = Begin();
            host.Run("drag discard");
            // A tap below the limit uses no discard, and the unchanged screen after the wait shows
            // that no video ran.
            string one = host.Run("tap discard");
            Assert.Contains("Discards used: 1/2", one);
            Assert.Equal(1, d.discard.GetDiscardCount());
            Assert.True(d.discard.MayDiscard());
            Assert.Equal(one, host.Run("wait 2"));

            string two = host.Run("drag discard");
            Assert.Contains("Discards used: 2/2", two);
            Assert.False(d.discard.MayDiscard());
            // A third drag at 2/2 changes nothing.
            Assert.Equal(two, host.Run("drag discard"));
            Assert.Equal(2, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS));
        }

        [Fact]
        public void DailyPuzzleProgressLoadsLockedAndUnlockedLettersAndANewDayDrawsANewWord()
        {
            string progress = GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS, day = GameSceneDirector.PLAYERPREFS_ID_LASTDAYPLAYED;
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLE, "merge");
            // In "m_r_e" three letters are unlocked, matching the count of non-underscore
            // characters.
            PlayerPrefs.SetString(progress, "m_r_e");
            DailyPuzzle puzzle = Begin().dailyPuzzle;
            Assert.Contains("Daily puzzle: m _ r _ e\n", host.Screen());
            Assert.Equal(3, puzzle.lettersUnlocked);

            // Each call unlocks one random locked letter, so the pattern accepts either order.
            puzzle.UnlockRandomLockedLetter();
            Assert.Equal(4, puzzle.lettersUnlocked);
            Assert.Matches("^m(er_|_rg)e$", PlayerPrefs.GetString(progress));
            puzzle.UnlockRandomLockedLetter();
            // Unlocking the last letter saves the puzzle as solved.
            Assert.Equal("merge", PlayerPrefs.GetString(progress));
            Assert.Equal(1, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS));

            Restart();
            // On the same day, the solved puzzle loads as solved after a restart.
            puzzle = StartGame().dailyPuzzle;
            Assert.Contains("Daily puzzle: m e r g e\n", host.Screen());
            Assert.True(puzzle.puzzleSolved);

            Restart();
            // A last-played date of yesterday starts a new day: progress resets to five
            // underscores and today's date is saved. The new word is shown after the wait.
            PlayerPrefs.SetString(day, DateTime.Today.AddDays(-1).ToBinary().ToString());
            puzzle = StartGame().dailyPuzzle;
            Assert.False(puzzle.puzzleSolved);
            Assert.Equal("_____", PlayerPrefs.GetString(progress));
            Assert.Equal(DateTime.Today.ToBinary().ToString(), PlayerPrefs.GetString(day));
            Assert.Contains("Daily puzzle: _ _ _ _ _\n", host.Run("wait 8"));
        }

        [Fact]
        public void OnAFullColumnAMatchingCardMergesOnceAndAnotherIsRejected()
        {
            // Column 0 is full with 8 on top, column 1 is full with 4 on top, and an 8 is drawn.
            Column(0, Full(8));
            Column(1, Full(4));
            Hand(8, 2);
            GameSceneDirector d = Begin();
            // The 8 merges with the top 8 into 16 in row 7, and the overflow row stays hidden.
            string merged = host.Run("drag 0");
            Assert.Equal(16, d.cards[0, 7].GetCardValue());
            Assert.Equal(64, d.cards[0, 6].GetCardValue());
            Assert.False(d.cards[0, 8].visible);
            Assert.Contains("Score: 100 ", merged);
            Assert.Equal(2, d.hand[1].GetCardValue());

            int next = d.hand[0].GetCardValue();
            // A 2 onto a full column topped by 4 is rejected. Hand, score and undo are unchanged,
            // and the game is not over.
            string rejected = host.Run("drag 1");
            Assert.False(d.inputController.matchedFound);
            Assert.Equal(4, d.cards[1, 7].GetCardValue());
            Assert.False(d.cards[1, 8].visible);
            Assert.Equal(2, d.hand[1].GetCardValue());
            Assert.Equal(next, d.hand[0].GetCardValue());
            Assert.Contains("Score: 100 ", rejected);
            Assert.DoesNotContain("GAME OVER", rejected);
            Assert.Contains("Undo: off", rejected);
        }

        [Fact]
        public void AMergeSwitchesUndoOffAndTappingUndoWhenOffPlaysNoVideo()
        {
            Column(0, 64);
            Hand(2, 2);
            GameSceneDirector d = Begin();
            // Placing 2 on 64 switches undo on.
            Assert.Contains("Undo: on", host.Run("drag 0"));

            // A second 2 merges with it into 4, which switches undo off.
            string merged = host.Run("drag 0");
            Assert.Contains("Undo: off", merged);
            Assert.False(d.UndoButton.undoReady);
            Assert.Equal(4, d.cards[0, 1].GetCardValue());
            // Tapping undo while it is off starts no video, so the screen after the wait is
            // unchanged.
            d.UndoButton.UndoTapped();
            Assert.Equal(merged, host.Run("wait 1"));
            // While undo is off, the host finds no undo button to click.
            Assert.StartsWith("No button", host.Run("click undo"));
        }
    }
}
