/*
 * Drives the game through the host's text commands and checks the board, the hand, the score text
 * and the saved PlayerPrefs after each step. Each test starts from the fresh PlayerPrefs file that
 * Play creates. Tests that need a set position write columns and hand with Column and Hand before
 * StartGame enters the Game scene. Col and DrawnCardHome read the live director state rather than
 * the screen text. Most tests end by asserting that the engine counted no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoardTests : Play
    {
        /// <summary>
        /// Read again on each use, so after a scene reload it returns the director of the Game
        /// scene that is loaded now.
        /// </summary>
        GameSceneDirector d => GameSceneDirector.instance;

        /// <summary>The visible cards of a column, top to bottom, e.g. "8 4".</summary>
        string Col(int x)
        {
            // Walks rows 0 to 8 of column x and skips hidden slots. A normal card prints its
            // value, and a joker or bomb prints its type name. An empty column gives the empty
            // string.
            return string.Join(" ", Enumerable.Range(0, 9).Select(y => d.cards[x, y]).Where(c => c.visible)
                .Select(c => c.GetCardType() == CardType.Normal ? c.GetCardValue().ToString() : c.GetCardType().ToString()));
        }

        bool DrawnCardHome()
        {
            Vector3 v = d.hand[1].transform.position - d.playerHand;
            // This is the summed x and y distance from the hand position, so z plays no part; a
            // card counts as home within 0.05.
            return Mathf.Abs(v.x) + Mathf.Abs(v.y) < 0.05f;
        }

        [Fact]
        public void TutorialWalksStepsOneToSixThenSavesSeenAndDrawsDailyWord()
        {
            // Nothing is seeded, so the tutorial is unseen; with the host's fixed seed the first
            // deal is an 8 drawn and an 8 next.
            string s = host.Run("click play");
            Assert.Contains("Tutorial step 1", s);
            Assert.Contains("Drawn card: 8   Next: 8", s);
            Assert.Contains("Tutorial step 2", host.Run("tap"));
            Assert.Contains("Tutorial step 3", host.Run("drag 0"));
            Assert.Contains("Tutorial step 4", host.Run("drag 0"));
            // Three more drags stay on step 4, so that step takes several placements before step 5
            // appears.
            for (int i = 0; i < 3; i++) Assert.Contains("Tutorial step 4", host.Run("drag 0"));
            Assert.Contains("Tutorial step 5", host.Run("drag 0"));
            // The tutorial flag is still unsaved at step 5; it is written only when the last step
            // is tapped away.
            Assert.False(PlayerPrefs.HasKey(GameSceneDirector.PLAYERPREFS_ID_TUTORIAL));

            s = host.Run("tap");
            Assert.DoesNotContain("Tutorial step", s);
            Assert.Contains("Score: 200", s);
            // The merges made during the tutorial stay on the board: column 0 shows 32, and the
            // score is 200.
            Assert.Equal("32", Col(0));
            Assert.False(d.tutorialMode);
            Assert.Equal(1, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_TUTORIAL));
            // A daily word is stored at the end of the tutorial, and its length is five letters.
            Assert.Equal(5, PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLE).Length);
            Assert.Equal(0, Engine.ErrorCount);
        }

        [Fact]
        public void DropPlacesOrMergesDownwardsAndScores()
        {
            // Column 0 is 8 over 4, with a 4 drawn. The 4 merges with the 4 into 8, and that 8
            // merges with the 8 above it into 16, so merges chain upwards. Here the whole move
            // adds 100 points.
            Column(0, 8, 4);
            Hand(4, 2);
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_SCORE, 100);
            // The high score of 150 sits below the score the move reaches, so the saved high score
            // must rise to 200 as well.
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_HIGHSCORE, 150);
            StartGame();

            string s = host.Run("drag 0");
            Assert.Equal("16", Col(0));
            Assert.Contains("Score: 200   High score: 200", s);
            Assert.Contains("Drawn card: 2", s);
            // After a successful drop, the new drawn card is snapped back to the hand position.
            Assert.True(DrawnCardHome());
            Assert.Equal(200, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_HIGHSCORE));

            // The next card is kept here to check that a placement promotes it to the drawn slot.
            int next = d.hand[0].GetCardValue();
            // A 2 dropped on the empty column 1 is placed, not merged, so the score stays at 200.
            s = host.Run("drag 1");
            Assert.Equal("2", Col(1));
            Assert.Equal("16", Col(0));
            Assert.Contains("Score: 200", s);
            Assert.Contains("Drawn card: " + next + " ", s);
            Assert.Equal(0, Engine.ErrorCount);
        }

        [Fact]
        public void JokerMergesWithAnyCardAndBombClearsItsColumn()
        {
            // The type arguments make the drawn card a joker and the next card a bomb, as the
            // later assertions confirm.
            Column(0, 64);
            Column(1, 2, 16, 32);
            Hand(2, 2, drawnType: 1, nextType: 2);
            StartGame();

            // The joker takes the value of the 64 it lands on and merges into 128, which adds 100
            // points.
            string s = host.Run("drag 0");
            Assert.Equal("128", Col(0));
            Assert.Contains("Score: 100", s);
            Assert.Contains("Drawn card: bomb", s);

            host.Run("drag 1");
            // The bomb clears all three cards of column 1 after an animation, hence the wait.
            // Column 0 is left alone.
            host.Run("wait 3");
            Assert.Equal("", Col(1));
            Assert.Equal("128", Col(0));
            // Key 8active is column 1, row 0 (8*x+y), and it is now saved as inactive.
            Assert.Equal(0, PlayerPrefs.GetInt("8active"));
            Assert.True(d.IsColumnInteractable(1));
            Assert.Equal(0, Engine.ErrorCount);
        }

        [Fact]
        public void Reaching2048ClearsCardAndUnlocksLettersUntilPuzzleSolved()
        {
            // Three columns of a single 1024 and two 1024 cards in hand. Each drop makes 2048, and
            // after the wait that card is gone from its column.
            Column(0, 1024);
            Column(1, 1024);
            Column(2, 1024);
            Hand(1024, 1024);
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLE, "merge");
            // In the progress string an underscore marks a locked letter, so "me_g_" has two
            // locked letters.
            PlayerPrefs.SetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS, "me_g_");
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS, 0);
            StartGame();
            Assert.Contains("Daily puzzle: m e _ g _", host.Screen());

            host.Run("drag 0");
            string s = host.Run("wait 4");
            Assert.Equal("", Col(0));
            // Exactly one letter is unlocked, and it is picked at random, so either of the two
            // remaining letters is accepted.
            Assert.Single(PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS), c => c == '_');
            Assert.True(s.Contains("Daily puzzle: m e r g _") || s.Contains("Daily puzzle: m e _ g e"), s);
            Assert.DoesNotContain("Daily puzzle solved!", s);

            // The second 2048 unlocks the last letter, which solves the puzzle and saves status 1.
            host.Run("drag 1");
            s = host.Run("wait 4");
            Assert.Equal("", Col(1));
            Assert.Contains("Daily puzzle: m e r g e", s);
            Assert.Contains("Daily puzzle solved!", s);
            Assert.Equal(1, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLESTATUS));

            // A 2048 with today's puzzle already solved unlocks nothing and is still logged.
            d.hand[1].SetCardType(CardType.Normal);
            // A normal 1024 is forced into the drawn slot so that the third column can also reach
            // 2048.
            d.hand[1].SetCardValue(1024);
            // Logged captures Console.Error during the drag and the wait; the analytics event
            // shows up in that output.
            string log = Logged(() => { host.Run("drag 2"); host.Run("wait 4"); });
            Assert.Equal("", Col(2));
            Assert.Contains("Analytics event: reached_2048", log);
            Assert.Equal("merge", PlayerPrefs.GetString(GameSceneDirector.PLAYERPREFS_ID_DAILYPUZZLEPROGRESS));
            Assert.Equal(0, Engine.ErrorCount);
        }

        [Fact]
        public void TwoDiscardsThenTheDiscardVideoResetsCountAndGivesJoker()
        {
            // A drag onto the discard pile uses a discard, while a tap below the limit uses none.
            StartGame();
            Assert.Contains("Discards used: 1/2", host.Run("drag discard"));
            Assert.Contains("Discards used: 1/2", host.Run("tap discard"));
            Assert.Contains("Discards used: 2/2", host.Run("drag discard"));
            Assert.Equal(2, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS));

            int drawn = d.hand[1].GetCardValue(), next = d.hand[0].GetCardValue();
            // At 2/2 a further drag is refused: the hand keeps both cards, and the drawn card
            // returns home.
            Assert.Contains("Discards used: 2/2", host.Run("drag discard"));
            Assert.Equal(drawn, d.hand[1].GetCardValue());
            Assert.Equal(next, d.hand[0].GetCardValue());
            Assert.True(DrawnCardHome());

            host.Run("tap discard");
            // A tap at the limit starts the discard video. After it finishes, the count resets to
            // 0 and the drawn card becomes a joker.
            string s = host.Run("wait 2");
            Assert.Contains("Discards used: 0/2", s);
            Assert.Contains("Drawn card: joker", s);
            Assert.Equal(CardType.Joker, d.hand[1].GetCardType());
            Assert.Equal(0, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_DISCARDEDCARDS));
            // Counting starts over from the reset.
            Assert.Contains("Discards used: 1/2", host.Run("drag discard"));
            Assert.Equal(0, Engine.ErrorCount);
        }

        [Fact]
        public void UndoTakesBackAPlainPlacement()
        {
            Column(0, 64);
            Hand(2, 4);
            StartGame();
            Assert.Contains("Undo: off", host.Screen());

            // A plain placement, 2 on 64, switches undo on.
            Assert.Contains("Undo: on", host.Run("drag 0"));
            Assert.Equal("64 2", Col(0));

            // Undo removes the 2 and restores the hand exactly, with a 2 drawn and a 4 next.
            string s = host.Run("click undo");
            Assert.Equal("64", Col(0));
            Assert.Contains("Drawn card: 2   Next: 4", s);
            Assert.Contains("Undo: off", s);
            // Key 1active is column 0, row 1, and it is saved as inactive again.
            Assert.Equal(0, PlayerPrefs.GetInt("1active"));

            // A card placed on an empty column is the one taken back.
            host.Run("drag 0");
            // Only the latest move is undone: the 4 placed on the empty column 1 is taken back,
            // and the earlier 2 stays in column 0.
            host.Run("drag 1");
            s = host.Run("click undo");
            Assert.Equal("64 2", Col(0));
            Assert.Equal("", Col(1));
            Assert.Contains("Drawn card: 4", s);
            Assert.Equal(0, Engine.ErrorCount);
        }

        /// <summary>Three full columns and one with seven cards; the 64 fills the last column.</summary>
        string FillLastColumn(int next)
        {
            // Columns 0 to 2 are filled with alternating 2 and 4, so each has 4 on top. Column 3
            // gets seven cards, ending in 32.
            for (int x = 0; x < 3; x++) Column(x, 2, 4, 2, 4, 2, 4, 2, 4);
            Column(3, 128, 2, 4, 2, 4, 2, 32);
            // Key 31 is column 3, row 7. It is saved as inactive so that the eighth slot is
            // plainly empty.
            PlayerPrefs.SetInt("31active", 0);
            Hand(64, next);
            StartGame();
            return host.Run("drag 3");
        }

        [Fact]
        public void GameOverWhenNoColumnTakesTheCardAndNewGameRestarts()
        {
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_SCORE, 300);
            PlayerPrefs.SetInt(GameSceneDirector.PLAYERPREFS_ID_HIGHSCORE, 500);
            // With a 4 next, the following drawn card can still merge onto the 4 on top of columns
            // 0 to 2, so the game goes on.
            Assert.DoesNotContain("GAME OVER", FillLastColumn(4));
            Restart();
            // With a 16 next, no top (4, 4, 4, 64) matches and no slot is free, so the game ends.
            string s = FillLastColumn(16);
            Assert.Equal("128 2 4 2 4 2 32 64", Col(3));
            Assert.Contains("GAME OVER", s);

            // A new game clears all four columns and the score, and keeps the high score of 500.
            s = host.Run("click new game");
            Assert.DoesNotContain("GAME OVER", s);
            Assert.Contains("Score: 0   High score: 500", s);
            for (int x = 0; x < 4; x++) Assert.Equal("", Col(x));
            Assert.Equal(0, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_SCORE));
            Assert.Equal(500, PlayerPrefs.GetInt(GameSceneDirector.PLAYERPREFS_ID_HIGHSCORE));
            // Key 24active is column 3, row 0.
            Assert.Equal(0, PlayerPrefs.GetInt("24active"));
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
