/*
 * Builds the Menu and Game scenes in code and wires each component's fields and each button's
 * listener. Register gives BuildMenu and BuildGame to the Engine by scene name. Each builder
 * starts with Clear, which drops the buttons and tappables of the scene before. MakeButton records
 * every button with its label Text for GameHost to look up. Builders that need a label read
 * buttons[buttons.Count - 1], so that read must come right after its own MakeButton call. Views
 * that open later are hidden with SetActive(false) as the last step, after their children and
 * components are in place.
 */
using System;
using System.Collections.Generic;
using IxteNia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the Menu and Game scenes as their scene files would hold them: the project's components
    /// with the values the editor would have set. Art is blank. What opens later starts inactive.
    /// </summary>
    public class Scenes
    {
        /// <summary>
        /// GameHost divides the fill sprite's height by this value to count discards used, so the
        /// two must change together.
        /// </summary>
        public const float DiscardFillHeight = 1f;

        // What the host needs to find again: buttons with their labels, tappable objects, and the
        // parts of the screen that no script keeps.
        public readonly List<(Button button, Text label)> buttons = new List<(Button, Text)>();
        /// <summary>
        /// The keys are the words typed after "tap": discard, redraw and play. Only BuildGame adds
        /// any, so the Menu scene has none.
        /// </summary>
        public readonly Dictionary<string, GameObject> tappables = new Dictionary<string, GameObject>();
        public LevelProgressBar levelProgressBar;
        public Stars stars;
        public ExperienceBar experienceBar;
        /// <summary>
        /// The array order gives the page and step numbers that GameHost prints.
        /// </summary>
        public Text[] howToPlayPages;
        public Text[] tutorialSteps;

        public void Register()
        {
            // Only the delegates are stored. A scene is built each time it is loaded, not here.
            Engine.RegisterScene("Menu", BuildMenu);
            Engine.RegisterScene("Game", BuildGame);
        }

        void Clear()
        {
            // The component fields such as levelProgressBar and stars are not reset here. Only the
            // next Game build replaces them.
            buttons.Clear();
            tappables.Clear();
        }

        static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent);
            // Relative to the parent, or a world position when there is no parent.
            g.transform.localPosition = new Vector3(x, y, z);
            return g;
        }

        static GameObject UiObj(string name, Transform parent)
        {
            GameObject g = Obj(name, parent);
            // UI parts need this: BuildGame casts their transforms to RectTransform.
            g.AddComponent<RectTransform>();
            return g;
        }

        static Text Label(string name, Transform parent, string text)
        {
            Text t = UiObj(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        Button MakeButton(string label, Transform parent, Action onClick)
        {
            GameObject g = UiObj(label, parent);
            Button b = g.AddComponent<Button>();
            b.image = g.AddComponent<Image>();
            // The label is a child named "Label", and its text equals the button's object name.
            Text text = Label("Label", g.transform, label);
            b.onClick.AddListener(onClick);
            // The Text component is stored, not the string, so Click matches against the text the
            // label shows at click time.
            buttons.Add((b, text));
            return b;
        }

        static T With<T>(GameObject g, Action<T> set) where T : Component
        {
            T c = g.AddComponent<T>();
            set(c);
            return c;
        }

        static AnimationCurve Curve(params float[] timeValuePairs)
        {
            // Values come in (time, value) pairs, and an odd last number is dropped by the integer
            // division. Curve(0, 1, 1, 0) gives the keys (0, 1) and (1, 0).
            var keys = new Keyframe[timeValuePairs.Length / 2];
            for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(timeValuePairs[2 * i], timeValuePairs[2 * i + 1]);
            return new AnimationCurve(keys);
        }

        /// <summary>
        /// Scale goes from 1 up to 1.2 at the midpoint and back to 1.
        /// </summary>
        static AnimationCurve Bump() { return Curve(0, 1, 0.5f, 1.2f, 1, 1); }

        void BuildMenu()
        {
            Clear();
            Obj("GameManager", null).AddComponent<GameManager>();
            Obj("AdManager", null).AddComponent<AdManager>();
            // These objects are created each time Menu is built. AnalyticsManager's Awake destroys
            // the new copy when an instance already exists.
            Obj("AnalyticsManager", null).AddComponent<AnalyticsManager>();

            GameObject canvas = UiObj("Canvas", null);
            canvas.AddComponent<Canvas>();
            // One SceneLoader serves both the Play and New Game buttons.
            SceneLoader loader = Obj("SceneLoader", null).AddComponent<SceneLoader>();
            MakeButton("Play", canvas.transform, loader.LoadGame);
            MakeButton("New Game", canvas.transform, loader.LoadGameWithRestart).gameObject.AddComponent<NewGameButton>();

            AudioToggler toggler = null;
            // The lambda captures toggler while it is still null. It reads the variable only when
            // clicked, after the With call below has set it.
            Button sound = MakeButton("Sound  On", canvas.transform, () => toggler.ToggleAudio());
            toggler = With<AudioToggler>(sound.gameObject, a =>
            {
                a.imageOn = UiObj("On", sound.transform).AddComponent<Image>();
                a.imageOff = UiObj("Off", sound.transform).AddComponent<Image>();
                // This is the Sound button's label, because that button was the last MakeButton
                // call.
                a.text = buttons[buttons.Count - 1].label;
            });
        }

        void BuildGame()
        {
            Clear();
            // At z = -10 the camera sits in front of the objects placed at z = 0.
            GameObject cam = Obj("Main Camera", null, 0, 0, -10);
            // The tag lets Camera.main find this camera, which GameHost.Drag uses to turn world
            // points into screen points.
            cam.tag = "MainCamera";
            With<Camera>(cam, c => c.backgroundColor = new Color(0.2f, 0.25f, 0.3f, 1));
            cam.AddComponent<AudioSource>();

            GameObject directorObject = Obj("GameSceneDirector", null);
            GameSceneDirector director = directorObject.AddComponent<GameSceneDirector>();
            director.ixteniaManager = directorObject.AddComponent<DBManager>();
            director.idleHint = Curve(0, 0, 0.5f, 1, 1, 0);

            director.cardParent = Obj("Cards", null);
            director.highlight = Obj("Highlight", null, 100, 100, 100).transform;
            GameObject slots = Obj("EmptyCardSlots", null, -1.875f, 3f, 0.1f);
            EmptyCardSlots emptySlots = With<EmptyCardSlots>(slots, e =>
            {
                e.slot01 = Obj("Slot1", slots.transform).AddComponent<SpriteRenderer>();
                e.slot02 = Obj("Slot2", slots.transform).AddComponent<SpriteRenderer>();
                e.slot03 = Obj("Slot3", slots.transform).AddComponent<SpriteRenderer>();
                e.slot04 = Obj("Slot4", slots.transform).AddComponent<SpriteRenderer>();
                e.defaultColor = new Color(1, 1, 1, 0.2f);
                e.highlightcolor = new Color(1, 1, 0.6f, 1);
            });
            director.emptyCardSlot = slots.transform;
            director.playerHandPosition = Obj("PlayerHand", null, -0.6f, -3.6f, 0).transform;
            director.winParticles = Obj("WinParticles", null).AddComponent<ParticleSystem>();
            director.cardPrefab = BuildCardPrefab();

            GameObject discardObject = Obj("Discard", null, 1.6f, -3.6f, 0);
            discardObject.AddComponent<SpriteRenderer>();
            discardObject.AddComponent<BoxCollider2D>();
            director.discard = With<Discard>(discardObject, d =>
            {
                // The fill starts at its full height, which GameHost reads as 2 of 2 discards.
                d.fillSprite = With<SpriteRenderer>(Obj("Fill", discardObject.transform), s => s.size = new Vector2(1, DiscardFillHeight));
                d.playSprite = Obj("Play", discardObject.transform).AddComponent<SpriteRenderer>();
                d.bonusCardAnimationCurve = Curve(0, 0, 0.5f, 1, 1, 0);
            });
            tappables["discard"] = discardObject;

            // The canvas: the banner on top, the body below it holding the game's HUD.
            GameObject canvas = UiObj("Canvas", null);
            canvas.AddComponent<Canvas>();
            RectTransform canvasRect = (RectTransform)canvas.transform;
            // The canvas is sized to the screen in pixels.
            canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            director.canvasRectTransform = canvasRect;
            GameObject banner = UiObj("BannerContainer", canvas.transform);
            banner.AddComponent<BannerContainer>();
            director.bannerContainer = (RectTransform)banner.transform;
            director.statusLabel = Label("StatusLabel", banner.transform, "");
            GameObject body = UiObj("Body", canvas.transform);
            // GameHost reads this rect's anchorMax.y to show how much of the screen the banner
            // takes.
            director.bodyRect = (RectTransform)body.transform;
            GameObject hud = UiObj("HUD", body.transform);
            // This nested canvas is the one the tutorial gets as realCanvas.
            Canvas realCanvas = hud.AddComponent<Canvas>();

            GameObject topbar = UiObj("TopBar", hud.transform);
            director.hudTextScore = Label("Score", topbar.transform, "0");
            GameObject high = UiObj("HighScore", topbar.transform);
            high.AddComponent<Text>();
            director.highScoreText = high.AddComponent<HighScoreText>();
            BuildLevelAndStars(topbar.transform);

            // The lambda reads director.UndoButton only when clicked. It is assigned on the next
            // line, before any click can happen.
            Button undoButton = MakeButton("Undo", hud.transform, () => director.UndoButton.UndoTapped());
            director.UndoButton = undoButton.gameObject.AddComponent<Undo>();
            SceneLoader loader = Obj("SceneLoader", null).AddComponent<SceneLoader>();
            MakeButton("Menu", hud.transform, loader.LoadMenu);

            director.howToPlaY = BuildHowToPlay(hud.transform);
            // Opening the view only activates its object.
            MakeButton("How to play", hud.transform, () => director.howToPlaY.gameObject.SetActive(true));
            director.dailyPuzzle = BuildDailyPuzzle(hud.transform);

            GameObject gameOver = UiObj("GameOverView", hud.transform);
            director.gameOverView = gameOver.AddComponent<GameOverView>();
            Label("Title", gameOver.transform, "Game over");
            // The view is hidden after NewGame, so its own "New Game" button stops being
            // clickable.
            MakeButton("New Game", gameOver.transform, () => { director.gameOverView.NewGame(); gameOver.SetActive(false); });
            gameOver.SetActive(false);

            // Needs the EmptyCardSlots built above, whose first slot becomes the finger's
            // destination.
            director.tutorial = BuildTutorial(realCanvas, emptySlots);

            With<CameraBehaviour>(cam, c => { c.discardbutton = discardObject; c.topbar = topbar; });

            GameObject redraw = Obj("ReDraw", null, -2.2f, -4.6f, 0);
            redraw.AddComponent<BoxCollider2D>();
            redraw.AddComponent<ReDraw>();
            tappables["redraw"] = redraw;
            GameObject play = Obj("PlayButton", null, 0, -15, -0.5f);
            play.AddComponent<BoxCollider2D>();
            With<PlayButton>(play, p => p.moveme = play.transform);
            tappables["play"] = play;
            GameObject bar = Obj("ExperienceBar", null);
            bar.AddComponent<SkinnedMeshRenderer>();
            experienceBar = bar.AddComponent<ExperienceBar>();
        }

        Card BuildCardPrefab()
        {
            GameObject root = Obj("Card", null);
            // Drag needs this collider: it checks that the collider is enabled and sends the mouse
            // messages to this object.
            root.AddComponent<BoxCollider2D>();
            Card card = root.AddComponent<Card>();
            card.sprite = Obj("Sprite", root.transform).AddComponent<SpriteRenderer>();
            card.outline = Obj("Outline", root.transform).AddComponent<SpriteRenderer>();
            card.joker = Obj("Joker", root.transform).AddComponent<SpriteRenderer>();
            card.bomb = Obj("Bomb", root.transform).AddComponent<SpriteRenderer>();
            card.dropShadow = Obj("DropShadow", root.transform).AddComponent<SpriteRenderer>();
            GameObject text = Obj("Text", root.transform);
            card.textMesh = With<TextMesh>(text, t => t.color = new Color(0.2f, 0.2f, 0.2f, 1));
            // The Renderer sits on the same object as the TextMesh.
            card.textRenderer = text.AddComponent<Renderer>();
            card.disappearX = Curve(0, 1, 1, 0);
            card.disappearY = Curve(0, 1, 1, 0);
            card.wobble = Bump();
            // The returned Card is what director.cardPrefab holds.
            Engine.MakeAsset(root);
            return card;
        }

        void BuildLevelAndStars(Transform topbar)
        {
            GameObject level = UiObj("LevelProgressBar", topbar);
            // Level 1 needs 100. Levels past the table use its last entry: level 7 reads index
            // Clamp(6, 0, 4) = 4, which is 2000.
            With<XPLevelDatabase>(level, x => x.xpRequiredPerLevel = new[] { 100, 250, 500, 1000, 2000 });
            With<Wobbler>(level, w => w.wobble = Bump());
            levelProgressBar = With<LevelProgressBar>(level, l =>
            {
                l.currentLevelText = Label("CurrentLevel", level.transform, "");
                l.nextLevelText = Label("NextLevel", level.transform, "");
                l.backgroundBar = UiObj("Background", level.transform);
                l.progressBar = UiObj("Progress", level.transform);
            });
            GameObject starsObject = UiObj("Stars", topbar);
            stars = With<Stars>(starsObject, s =>
            {
                // Fills every slot of the array Stars already holds, so its length decides how
                // many star Images exist.
                for (int i = 0; i < s.stars.Length; i++) s.stars[i] = UiObj("Star" + (i + 1), starsObject.transform).AddComponent<Image>();
            });
        }

        HowToPlayView BuildHowToPlay(Transform parent)
        {
            GameObject view = UiObj("HowToPlayView", parent);
            string[] pages =
            {
                "Drag the drawn card onto a column. Equal cards merge and double.",
                "Merges chain down the column. Reach 2048 to clear the card.",
                "Jokers merge with any card, bombs clear a column. Two discards, and undo.",
            };
            howToPlayPages = new Text[3];
            GameObject[] pageObjects = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                howToPlayPages[i] = Label("Page" + (i + 1), view.transform, pages[i]);
                // These objects become the view's three steps below.
                pageObjects[i] = howToPlayPages[i].gameObject;
            }
            HowToPlayView howToPlay = view.AddComponent<HowToPlayView>();
            With<ViewAnimator>(view, v =>
            {
                v.animationCurve = Curve(0, 0, 1, 1);
                v.view = (RectTransform)view.transform;
                v.blackOverlay = UiObj("Overlay", view.transform).AddComponent<Image>();
            });
            howToPlay.step01 = pageObjects[0];
            howToPlay.step02 = pageObjects[1];
            howToPlay.step03 = pageObjects[2];
            howToPlay.backButton = MakeButton("Back", view.transform, howToPlay.Back);
            howToPlay.nextButton = MakeButton("NEXT", view.transform, howToPlay.Forward);
            // This is the NEXT button's label, read before any other button is made.
            howToPlay.nextButtonText = buttons[buttons.Count - 1].label;
            // Hidden until the "How to play" button activates it.
            view.SetActive(false);
            return howToPlay;
        }

        DailyPuzzle BuildDailyPuzzle(Transform parent)
        {
            DailyPuzzle puzzle = null;
            // The same late binding as the sound button: puzzle is assigned on the next line and
            // read only when the button is clicked.
            GameObject g = MakeButton("Daily Puzzle", parent, () => puzzle.TappedPuzzle()).gameObject;
            puzzle = g.AddComponent<DailyPuzzle>();
            puzzle.tapBump = Bump();
            puzzle.letters = new DailyPuzzleLetter[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject tile = UiObj("Letter" + (i + 1), g.transform);
                With<Wobbler>(tile, w => w.wobble = Bump());
                // Each tile's label starts empty and stays so until a letter is unlocked or shown.
                puzzle.letters[i] = With<DailyPuzzleLetter>(tile, l => l.text = Label("Text", tile.transform, ""));
            }
            GameObject note = UiObj("NotificationText", parent);
            puzzle.notification = With<NotificationText>(note, n =>
            {
                // Rises to full by 0.2 of the animation and holds there.
                n.animationCurve = Curve(0, 0, 0.2f, 1, 1, 1);
                n.message = Label("Message", note.transform, "");
                n.image = note.AddComponent<Image>();
            });
            GameObject completed = UiObj("DailyPuzzleCompletedView", parent);
            puzzle.dailyPuzzleCompletedView = completed.AddComponent<DailyPuzzleCompletedView>();
            Label("Title", completed.transform, "Daily puzzle solved!");
            // OK only hides the view.
            MakeButton("OK", completed.transform, () => completed.SetActive(false));
            completed.SetActive(false);
            return puzzle;
        }

        Tutorial BuildTutorial(Canvas realCanvas, EmptyCardSlots emptySlots)
        {
            // The tutorial has its own canvas at the scene root, outside the HUD.
            GameObject root = UiObj("Tutorial", null);
            Canvas canvas = root.AddComponent<Canvas>();
            Tutorial tutorial = root.AddComponent<Tutorial>();
            tutorial.realCanvas = realCanvas;
            tutorial.emptyCardSlots = emptySlots;
            tutorial.cardToDisplay = Obj("CardToDisplay", root.transform).transform;
            string[] steps =
            {
                "Welcome! Tap to begin.",
                "Drag the card onto the first column.",
                "Drop the next card on the same column: equal cards merge.",
                "Keep dropping cards on the first column.",
                "Well done! Tap to play.",
            };
            tutorialSteps = new Text[5];
            for (int i = 0; i < 5; i++) tutorialSteps[i] = Label("Step" + (i + 1), root.transform, steps[i]);
            tutorial.step01 = tutorialSteps[0].gameObject;
            tutorial.step02 = tutorialSteps[1].gameObject;
            tutorial.step03 = tutorialSteps[2].gameObject;
            tutorial.step04 = tutorialSteps[3].gameObject;
            tutorial.step05 = tutorialSteps[4].gameObject;
            GameObject finger = UiObj("TutorialFinger", root.transform);
            finger.AddComponent<Image>();
            // The finger's destination is the first empty-card slot, which matches the step that
            // asks for the first column.
            tutorial.finger = With<TutorialFinger>(finger, f => { f.canvas = canvas; f.destination = emptySlots.slot01.transform; });
            // Stays hidden until something in the game activates it.
            root.SetActive(false);
            return tutorial;
        }
    }
}
