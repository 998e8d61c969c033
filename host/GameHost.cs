/*
 * Runs the game from typed commands and prints what the screen shows. The constructor resets the
 * engine, can seed Unity's Random, loads PlayerPrefs from a file, registers the scene builders in
 * Scenes, loads Menu and runs two frames. Run splits each command into a verb and an argument and
 * hands it to Click, Drag, Tap or the Input helpers. It then runs about a second of fixed frames
 * and returns the text from Screen. Click, Tap and Screen find their targets in the buttons and
 * tappables lists that Scenes fills again each time it builds a scene. Screen reads the state from
 * the scene's components.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays Unity's part: loads the scenes, runs frames at a fixed deltaTime, turns commands into
    /// taps, clicks and drags, and reads the screen from the scene's objects.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Every frame advances by exactly this step. Run's one-second pause is therefore
        /// Math.Round(1 / FrameTime) = 60 frames, and "wait 0.5" gives 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public readonly Scenes scenes = new Scenes();

        public const string Help =
            "Commands:\n" +
            "  click LABEL      click a button by its label (e.g. click play, click sound, click undo)\n" +
            "  drag 0-3         drag the drawn card onto a column\n" +
            "  drag discard     drag the drawn card onto the discard slot\n" +
            "  drag none        drag the drawn card and let go over nothing\n" +
            "  tap              tap the screen (space does the same with the space key)\n" +
            "  tap discard|redraw|play   tap that object\n" +
            "  wait N           let N seconds pass\n" +
            "  help, quit";

        public GameHost(string prefsPath, int? seed = null)
        {
            Engine.Reset();
            // With a seed, Unity's Random starts from the same state on each run, so the draws
            // repeat. Without one, Random is left as it is.
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            // Loaded before any scene is built, so a component that reads PlayerPrefs while its
            // scene is built sees the saved values.
            PlayerPrefs.Load(prefsPath);
            // Registering must come first, because LoadScene asks the engine for a builder by
            // scene name.
            scenes.Register();
            SceneManager.LoadScene("Menu");
            Frames(2);
        }

        public string SceneName => SceneManager.GetActiveScene().name;

        /// <summary>Runs one command, then about a second of frames, and returns what the screen shows.</summary>
        public string Run(string command)
        {
            // The count of 2 keeps everything after the verb as one argument, so "click new game"
            // gives the label "new game".
            string[] words = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            string arg = words.Length > 1 ? words[1].Trim() : "";
            string said = null;
            switch (verb)
            {
                case "click": said = Click(arg); break;
                case "drag": said = Drag(arg.ToLowerInvariant()); break;
                case "tap":
                    // A bare tap goes to the Input helper and not to a named object.
                    if (arg == "") Input.Tap();
                    else said = Tap(arg.ToLowerInvariant());
                    break;
                case "space": Input.PressKey(KeyCode.Space); break;
                case "wait":
                    // Non-numbers and negative values are refused. The invariant culture makes
                    // "1.5" parse the same on every locale. Wait returns straight after its own
                    // frames and gets no extra second.
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0) return "wait takes a number of seconds";
                    Frames((int)Math.Round(seconds / FrameTime));
                    return Screen();
                // An empty or blank line shows the help text.
                case "help": case "": return Help;
                default: return "Unknown command '" + verb + "'. " + Help;
            }
            // Every other recognised command gets this second of frames, even when it only reports
            // a message such as "No button ... can be clicked now."
            Frames((int)Math.Round(1 / FrameTime));
            return (said == null ? "" : said + "\n") + Screen();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Step(FrameTime);
        }

        /// <summary>Saves PlayerPrefs, as Unity does when the player quits.</summary>
        public void Quit() { PlayerPrefs.Save(); }

        /// <summary>
        /// Collapses runs of spaces and lowercases the text. The label "Sound  On", with two
        /// spaces, becomes "sound on".
        /// </summary>
        static string Normal(string s) { return string.Join(" ", s.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant(); }

        IEnumerable<(Button button, Text label)> ClickableButtons()
        {
            // The first test uses Unity's bool conversion, so a destroyed button is skipped. The
            // button must also be active in the hierarchy, enabled and interactable.
            return scenes.buttons.Where(b => b.button && b.button.gameObject.activeInHierarchy && b.button.enabled && b.button.interactable);
        }

        string Click(string label)
        {
            string wanted = Normal(label);
            // An exact match is tried first. Ties go to the button that Scenes registered first.
            var match = ClickableButtons().FirstOrDefault(b => Normal(b.label.text) == wanted);
            // If nothing matches exactly, the first label that starts with the text wins, so
            // "click sound" finds "sound on". An empty label is left out, since every label starts
            // with "".
            if (match.button == null) match = ClickableButtons().FirstOrDefault(b => wanted != "" && Normal(b.label.text).StartsWith(wanted));
            // FirstOrDefault on a tuple gives (null, null) when nothing matches, so the check is
            // on the button.
            if (match.button == null) return "No button '" + label + "' can be clicked now.";
            match.button.onClick.Invoke();
            return null;
        }

        string Tap(string name)
        {
            // The name must be registered, its object not destroyed, active, and its Collider2D
            // enabled. These are the same rules Screen uses to list "Tap:".
            if (!scenes.tappables.TryGetValue(name, out GameObject target) || !target || !target.activeInHierarchy || !target.GetComponent<Collider2D>().enabled)
                return "Nothing called '" + name + "' can be tapped now.";
            target.SendMessage("OnMouseDown");
            // One frame passes between press and release, as with a real tap.
            Frames(1);
            target.SendMessage("OnMouseUp");
            return null;
        }

        /// <summary>Mouse down on the drawn card, a drag to a point over the target, mouse up: the
        /// game's InputController picks the slot from where the card is let go.</summary>
        string Drag(string target)
        {
            GameSceneDirector director = GameSceneDirector.instance;
            if (SceneName != "Game" || !director) return "There is no card to drag here.";
            // hand[1] is the card that can be dragged. Screen shows it as "Drawn card" and hand[0]
            // as "Next".
            Card card = director.hand[1];
            Collider2D collider = card.GetComponent<Collider2D>();
            if (!card.gameObject.activeInHierarchy || !collider.enabled) return "The card can't be picked up now.";

            Vector3 over;
            if (target == "discard") over = director.discard.transform.position;
            else if (target == "none") over = new Vector3(-2.6f, -4.8f, 0);
            else if (int.TryParse(target, out int column) && column >= 0 && column < director.cardColumns)
                over = director.GetTransformForBottomCardInColumn(column).position;
            else return "drag takes a column 0-3, discard or none.";

            // InputController holds the card 0.35 left of and 0.9 above the finger.
            Vector3 from = card.transform.position, to = over;
            card.gameObject.SendMessage("OnMouseDown");
            Frames(1);
            const int steps = 6;
            for (int i = 1; i <= steps; i++)
            {
                // At i = 3 of 6 the point is the midpoint between start and target, plus the
                // finger offset. At i = 6 the card lies over the target.
                Vector3 at = Vector3.Lerp(from, to, (float)i / steps) + new Vector3(0.35f, -0.9f, 0);
                Input.mousePosition = Camera.main.WorldToScreenPoint(at);
                // If the card's collider is switched off during the drag, drag messages stop. The
                // frames and the final OnMouseUp still run.
                if (collider.enabled) card.gameObject.SendMessage("OnMouseDrag");
                Frames(1);
            }
            // No frame follows the release here; Run's second of frames does that.
            card.gameObject.SendMessage("OnMouseUp");
            return null;
        }

        /// <summary>What the screen shows, read from the scene's objects as a renderer would.</summary>
        public string Screen()
        {
            var s = new StringBuilder();
            s.AppendLine("=== " + SceneName + " ===");
            if (SceneName == "Game" && GameSceneDirector.instance) GameScreen(s);
            var clickable = ClickableButtons().Select(b => "[" + Normal(b.label.text) + "]").ToList();
            s.AppendLine("Buttons: " + (clickable.Count == 0 ? "none" : string.Join(" ", clickable)));
            // TrimEnd drops the newline left by the last AppendLine.
            return s.ToString().TrimEnd();
        }

        /// <summary>
        /// Unity's bool check also rejects destroyed components.
        /// </summary>
        static bool Shown(Component c) { return c && c.gameObject.activeInHierarchy; }

        static string CardFace(Card c)
        {
            // A missing or hidden card prints "." so the grid columns stay aligned.
            if (!Shown(c)) return ".";
            // The joker and bomb icons are checked before the text, so such a card never shows its
            // number text.
            if (c.joker.gameObject.activeSelf) return "joker";
            if (c.bomb.gameObject.activeSelf) return "bomb";
            return c.textMesh.text;
        }

        void GameScreen(StringBuilder s)
        {
            GameSceneDirector d = GameSceneDirector.instance;
            if (Shown(d.hudTextScore))
            {
                LevelProgressBar level = scenes.levelProgressBar;
                // A star counts as earned only when its image is fully opaque.
                int stars = scenes.stars.stars.Count(i => i.color.a >= 1);
                s.AppendLine("Score: " + d.hudTextScore.text + "   High score: " + d.highScoreText.GetComponent<Text>().text
                    + "   Level: " + level.currentLevelText.text + " > " + level.nextLevelText.text + "   Stars: " + stars + "/5");
                // Locked letters have empty text and print as "_".
                s.AppendLine("Daily puzzle: " + string.Join(" ", d.dailyPuzzle.letters.Select(l => l.text.text == "" ? "_" : l.text.text)));
            }
            // Rows are the deepest shown card plus one, and at least 1. y runs up to
            // cardsPerColumn inclusive. If the only shown card sits at y = 2, three rows print.
            int rows = 1;
            for (int x = 0; x < d.cardColumns; x++)
                for (int y = 0; y <= d.cardsPerColumn; y++)
                    if (Shown(d.cards[x, y])) rows = Math.Max(rows, y + 1);
            // PadLeft(8) right-aligns each column in eight characters.
            s.AppendLine(string.Concat(Enumerable.Range(0, d.cardColumns).Select(x => ("col " + x).PadLeft(8))));
            for (int y = 0; y < rows; y++)
                s.AppendLine(string.Concat(Enumerable.Range(0, d.cardColumns).Select(x => CardFace(d.cards[x, y]).PadLeft(8))));
            // Counts the fill in halves of its full height. A fill of 0.5 gives 0.5 / 1 * 2 = 1
            // used, and a full fill gives 2.
            int discards = (int)Math.Round(d.discard.fillSprite.size.y / Scenes.DiscardFillHeight * 2);
            s.AppendLine("Drawn card: " + CardFace(d.hand[1]) + "   Next: " + CardFace(d.hand[0])
                + "   Discards used: " + discards + "/2   Undo: " + (d.UndoButton.GetComponent<Button>().interactable ? "on" : "off"));

            if (Shown(d.tutorial))
                foreach (Text step in scenes.tutorialSteps.Where(Shown))
                    s.AppendLine("Tutorial step " + (Array.IndexOf(scenes.tutorialSteps, step) + 1) + ": " + step.text);
            if (Shown(d.howToPlaY))
                foreach (Text page in scenes.howToPlayPages.Where(Shown))
                    s.AppendLine("How to play, page " + (Array.IndexOf(scenes.howToPlayPages, page) + 1) + ": " + page.text);
            if (Shown(d.gameOverView)) s.AppendLine("GAME OVER");
            if (Shown(d.dailyPuzzle.dailyPuzzleCompletedView)) s.AppendLine("Daily puzzle solved!");
            if (Shown(d.dailyPuzzle.notification)) s.AppendLine("Notification: " + d.dailyPuzzle.notification.message.text);
            if (Shown(d.statusLabel) && d.statusLabel.text != "")
                s.AppendLine("Status: " + d.statusLabel.text + "   (game area below " + Math.Round((1 - d.bodyRect.anchorMax.y) * 100, 1) + "% banner)");
            var taps = scenes.tappables.Where(t => t.Value && t.Value.activeInHierarchy && t.Value.GetComponent<Collider2D>().enabled).Select(t => t.Key);
            s.AppendLine("Tap: " + string.Join(", ", taps));
        }
    }
}
