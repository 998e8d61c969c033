/*
 * Runs a card-stacking game scene with four columns of up to eight cards and a two-card hand,
 * where hand[1] is the card the player drags and hand[0] shows the next card. Awake builds the
 * board and the hand. Start then either restarts the game or restores it from PlayerPrefs, and may
 * begin the tutorial. DropCardOnColumn handles a drop: it scores it, then places the card or
 * detonates a bomb, checks for a merge, and saves. DrawNewCard moves the next card forward and
 * sometimes turns it into a bomb or joker, then animates it and checks for game over. Board, hand,
 * score, high score and bonus progress are written to PlayerPrefs after most changes, and
 * interactableColumns marks columns that are busy with a merge, a bomb or the win animation.
 */
using AudienceNetwork.Utility;
using IxteNia;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameSceneDirector : MonoBehaviour
{
    // singleton
    public static GameSceneDirector instance;

    // set in the editor
    public DBManager ixteniaManager;
    public Discard discard;
    public Undo UndoButton;
    public GameObject cardParent;
    public Card cardPrefab;
    public Transform highlight;
    public Transform emptyCardSlot;
    public Transform playerHandPosition;
    public ParticleSystem winParticles;
    public Text hudTextScore;
    public HighScoreText highScoreText;
    public AnimationCurve idleHint;
    public GameOverView gameOverView;
    public RectTransform canvasRectTransform;
    public HowToPlayView howToPlaY;
    public DailyPuzzle dailyPuzzle;
    public Tutorial tutorial;
    public Text statusLabel;
    public RectTransform bannerContainer;
    public RectTransform bodyRect;

    // playerprefs constants
    public static string PLAYERPREFS_ID_UNDOSAVAILABLE = "undoCount";
    public static string PLAYERPREFS_ID_XP = "currentXP";
    public static string PLAYERPREFS_ID_LEVEL = "PLAYERPREFS_ID_LEVEL";
    public static string PLAYERPREFS_ID_DISCARDEDCARDS = "PLAYERPREFS_ID_DISCARDEDCARDS";
    public static string PLAYERPREFS_ID_STARS = "userStars";
    public static string PLAYERPREFS_ID_BONUSCARDPROGRESS = "cardsSinceLastBonusCard";
    public static string PLAYERPREFS_ID_HIGHSCORE = "highScore";
    public static string PLAYERPREFS_ID_SCORE = "score";
    public static string PLAYERPREFS_ID_DAILYPUZZLEPROGRESS = "dailyPuzzleStatus";
    public static string PLAYERPREFS_ID_LASTDAYPLAYED = "lastDayPlayed";
    public static string PLAYERPREFS_ID_DAILYPUZZLE = "dailyPuzzleWord";
    public static string PLAYERPREFS_ID_DAILYPUZZLESTATUS = "dailyPuzzleSolved";
    public static string PLAYERPREFS_ID_TUTORIAL = "hasSeenTutorial";

    [HideInInspector]
    public float xSpacing = 1.25f;
    [HideInInspector]
    public float ySpacing = -0.52f;
    [HideInInspector]
    public float xSpacingPlayerHand = 0.6f;
    [HideInInspector]
    public int cardColumns = 4;
    [HideInInspector]
    public int cardsPerColumn = 8;
    [HideInInspector]
    public int handSize = 2;
    /// <summary>
    /// Random.Range with ints excludes the max, so a bonus card comes every 180 to 219 draws.
    /// </summary>
    private int minIntervalBetweenBonusCards = 180;
    private int maxIntervalBetweenBonusCards = 220;
    /// <summary>
    /// Reset to 1, not 0, after each bonus card; Awake replaces it with the value saved in
    /// PlayerPrefs.
    /// </summary>
    private int cardsDrawnSinceLastBonusCard = 1;
    /// <summary>
    /// Percent chance, out of 100, that a bonus card is a bomb rather than a joker.
    /// </summary>
    private float bombChance = 25;


    [HideInInspector]
    public int[] cardValues = new int[] { 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048 };
    private int cardsUntilNextBonusCard;

    [HideInInspector]
    public float timeInGameScene = 0;
    public float timeSinceLastBannerRefresh = 0;
    public Coroutine myLoseAnim;

    //assigned in awake
    [HideInInspector]
    public Card[] hand;
    [HideInInspector]
    public Card[,] cards;
    [HideInInspector]
    public Vector3 playerHand;

    // assigned as a drag when hand is drawn
    [HideInInspector]
    public InputController inputController;

    // private
    private int score;
    private int highScore;
    /// <summary>
    /// Collider on the draggable card; AllowInput switches it to block or allow dragging.
    /// </summary>
    private Collider2D handCollider;
    private AudioSource soundsource;
    /// <summary>
    /// Set by DropCardOnColumn and read by the scoring, placing and resolving methods it calls.
    /// </summary>
    private int activeColumnIndex;
    private int visibleCardsInActiveColumn;
    [HideInInspector]
    private bool[] interactableColumns = { true, true, true, true, };
    /// <summary>
    /// Scale of hand[0] recorded in InitialHandDraw; PlaceAnim stretches from it and then restores
    /// it.
    /// </summary>
    private Vector3 anchorScale;
    private Color myColor;

    [HideInInspector]
    public bool hasSeenTutorial;
    [HideInInspector]
    public bool tutorialMode;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Reassigned here so these fixed values override anything serialized on the component; the
        // array sizes below depend on them.
        xSpacing = 1.25f;
        ySpacing = -0.52f;
        xSpacingPlayerHand = 0.6f;

        cardColumns = 4;
        cardsPerColumn = 8;
        handSize = 2;

        Screen.orientation = ScreenOrientation.Portrait;
        soundsource = Camera.main.GetComponent<AudioSource>();
        // One extra row per column for the overflow slot: 4 × 9 = 36 Card objects.
        cards = new Card[cardColumns, cardsPerColumn + 1];
        hand = new Card[handSize];
        // Order matters: the board and hand must exist before hand[1]'s position can be captured
        // below.
        InstantiateCards();
        InitialHandDraw();
        UpdateStuff(DBVar.Score);
        cardsUntilNextBonusCard = Random.Range(minIntervalBetweenBonusCards, maxIntervalBetweenBonusCards);
        // PlayerPrefs.GetInt returns 0 when the key is absent, so a first run starts the bonus
        // progress at 0.
        cardsDrawnSinceLastBonusCard = PlayerPrefs.GetInt(PLAYERPREFS_ID_BONUSCARDPROGRESS);


        playerHand = hand[1].transform.position;
        tutorial.gameObject.SetActive(false);
    }

    void Start()
    {
        gameOverView.gameObject.SetActive(false);

        Debug.Log("GameSceneDirector started");

        if (GameManager.instance.audioEnabled)
        {
            AudioListener.pause = false;
        }
        else
        {
            AudioListener.pause = true;
        }

        if (GameManager.instance.isShowingBannerAd)
        {
            LayoutForBanner(AdManager.instance.bannerHeight);
        }

        // A pending restart flag takes priority over restoring the saved game, and is cleared
        // first so it acts only once.
        if (GameManager.instance.GetRestartGame())
        {
            GameManager.instance.SetRestartGame(false);
            RestartGame();
        }
        else
        {
            LoadGameState();
        }


        UpdateScoreTexts();

        // The banner is requested here only when no tutorial is shown; Update still requests one
        // whenever its refresh timer runs out.
        if (!TryShowFirstTimeTutorial())
        {
            AdManager.instance.RequestBannerAd();
        }
    }

    void Update()
    {
        timeInGameScene += Time.deltaTime;
        timeSinceLastBannerRefresh += Time.deltaTime;

        // After bannerRefreshInterval seconds a new banner is requested and the timer starts again
        // from 0.
        if (timeSinceLastBannerRefresh > AdManager.instance.bannerRefreshInterval)
        {
            AdManager.instance.RequestBannerAd();
            timeSinceLastBannerRefresh = 0;
        }
    }

    private void LoadPlayerPrefs()
    {
        hasSeenTutorial = PlayerPrefs.HasKey(PLAYERPREFS_ID_TUTORIAL);
    }

    private bool TryShowFirstTimeTutorial()
    {
        // Set up the tutorial for first time players, i.e where there is no PlayerPref stored
        if (!PlayerPrefs.HasKey(PLAYERPREFS_ID_TUTORIAL))
        {
            tutorialMode = true;
            DrawTutorialHand();
            tutorial.gameObject.SetActive(true);
            return true;
        }
        return false;
    }

    public void PlayerSawTutorial()
    {
        hasSeenTutorial = true;
        tutorialMode = false;
        tutorial.gameObject.SetActive(false);

        // The key check makes the analytics event, the saved flag and the new daily word happen
        // only on the first completion.
        if (!PlayerPrefs.HasKey(PLAYERPREFS_ID_TUTORIAL))
        {
            AnalyticsManager.instance.LogEventTutorialCompleted();
            PlayerPrefs.SetInt(PLAYERPREFS_ID_TUTORIAL, 1);

            dailyPuzzle.NewDailyWord();
        }
    }

    void UpdateStuff(DBVar item)
    {
        // Both branches read DBManager.Score; Start replaces score again through LoadGameState or
        // RestartGame.
        if (item == DBVar.Score)
        {
            score = DBManager.Score;
        }
        else
        {
            score = DBManager.Score;
        }
    }

    void InstantiateCards()
    {
        // Create cards
        for (int x = 0; x < cardColumns; x++)
        {
            for (int y = 0; y < cardsPerColumn + 1; y++)
            {
                // Example: column 2, row 3 sits 2.5 right of and 1.56 below emptyCardSlot at z
                // -0.15, so lower rows get a more negative z.
                Card newCard = Instantiate(cardPrefab, new Vector3(emptyCardSlot.position.x + (x * xSpacing), emptyCardSlot.position.y + (y * ySpacing), y * -0.05f), Quaternion.identity);
                // Stores (column, row); BlowUpCard and WinAnim read it back to unlock the column.
                newCard.coordinate = new Vector2(x, y);
                newCard.transform.SetParent(cardParent.transform);
                cards[x, y] = newCard;
            }
        }
    }

    public void InitialHandDraw()
    {
        for (int i = 0; i < handSize; i++)
        {
            // Create hand
            Card newCard = Instantiate(cardPrefab, new Vector3(playerHandPosition.position.x + i * xSpacingPlayerHand, playerHandPosition.position.y, i * -0.1f), Quaternion.identity);
            newCard.SetCardValue(GetRandomCardValueForNewCard());
            // The i = 1 card is placed 0.6 to the right and made 0.05 larger, so the draggable
            // card is the front one.
            newCard.transform.localScale = new Vector3(newCard.transform.localScale.x + i * 0.05f, newCard.transform.localScale.y + i * 0.05f, newCard.transform.localScale.z);
            hand[i] = newCard;
            hand[i].SetVisible(true);
        }

        // Negative sorting orders draw every part of the next card behind the draggable one.
        hand[0].sprite.sortingOrder = -10;
        hand[0].outline.sortingOrder = -9;
        hand[0].textRenderer.sortingOrder = -8;
        hand[0].joker.sortingOrder = -7;
        hand[0].bomb.sortingOrder = -6;

        hand[1].joker.sortingOrder = 1;
        hand[1].bomb.sortingOrder = 2;

        // Only the last hand card, hand[1], gets the InputController, so it is the card the player
        // drags.
        hand[handSize - 1].gameObject.AddComponent<InputController>();
        inputController = hand[handSize - 1].GetComponent<InputController>();

        if (inputController.GetComponent<Collider2D>() != null)
        {
            handCollider = inputController.GetComponent<Collider2D>();
        }
        else
        {
            Debug.Log("No collider found on inputcontroller's gameobject");
        }
        anchorScale = hand[0].transform.localScale;
    }

    private void DrawNewHand()
    {
        // Gives both hand cards fresh random values from 2 to 64 and wobbles them.
        foreach (Card card in hand)
        {
            card.SetCardValue(GetRandomCardValueForNewCard());
            card.Wobble(0.4f);
        }
    }

    private void DrawTutorialHand()
    {
        // Both hand cards start the tutorial as 8.
        foreach (Card card in hand)
        {
            card.SetCardValue(8);
            card.Wobble(0.4f);
        }
    }

    public int FindIndex(int x, int y)
    {
        // Cells are numbered column by column: column 2, row 3 gives 8·2 + 3 = 19. The number is
        // used as that cell's PlayerPrefs key.
        return (cardsPerColumn * x) + y;
    }

    public Vector2 FindCoord(int i)
    {
        // Inverse of FindIndex, but it returns (row, column): 19 gives (3, 2), so callers read y
        // as the column.
        return new Vector2(i % cardsPerColumn, (i - i % cardsPerColumn) / cardsPerColumn);
    }

    public void DrawNewCard()
    {
        // The input card jumps to hand[0]'s place and takes its value and type, so the next card
        // seems to move forward; DrawNewCardAnimation then slides it back to playerHand.
        if (tutorialMode)
        {

            Vector3 inputPosition = hand[0].transform.position;
            inputPosition.z = Tutorial.instance.highlightCardZposition;
            inputController.transform.position = inputPosition;
        }
        else
        {
            inputController.transform.position = hand[0].transform.position;
        }

        hand[1].SetCardValue(hand[0].GetCardValue());
        hand[1].SetCardType(hand[0].GetCardType());

        if (tutorialMode)
        {
            hand[0].SetCardValue(Tutorial.instance.nextCardValue);
        }
        else
        {
            hand[0].SetCardValue(GetRandomCardValueForNewCard());
        }

        cardsDrawnSinceLastBonusCard++;
        // Example: with a threshold of 180, the draw that lifts the counter from 179 to 180 makes
        // hand[0] a bonus card and restarts the count at 1 with a new threshold.
        if (cardsDrawnSinceLastBonusCard >= cardsUntilNextBonusCard)
        {
            hand[0].SetCardType(GetRandomBonusCardType());
            cardsDrawnSinceLastBonusCard = 1;
            cardsUntilNextBonusCard = Random.Range(minIntervalBetweenBonusCards, maxIntervalBetweenBonusCards);
        }
        else
        {
            hand[0].SetCardType(CardType.Normal);
        }

        // Saved on every draw; Awake reads it back, so the countdown carries over between loads.
        PlayerPrefs.SetInt(PLAYERPREFS_ID_BONUSCARDPROGRESS, cardsDrawnSinceLastBonusCard);

        SavePlayerHand();
        StartCoroutine(DrawNewCardAnimation());
    }

    private CardType GetRandomBonusCardType()
    {
        CardType bonusCardType;

        // Float Random.Range includes both ends; any value up to 25 gives a bomb, about one bonus
        // card in four.
        if (Random.Range(0, 100f) <= bombChance)
        {
            bonusCardType = CardType.Bomb;
        }
        else
        {
            bonusCardType = CardType.Joker;
        }
        return bonusCardType;
    }

    public IEnumerator DrawNewCardAnimation()
    {
        StartCoroutine(GiveLeftMostPlayerCardASlightBump());

        float t = 0;
        float duration = 0.1f;

        // hand[0]'s position is where the input card was just placed, so the slide starts from
        // there.
        Vector3 start = hand[0].transform.position;
        Vector3 end = playerHand;

        if (tutorialMode)
        {
            end.z = Tutorial.instance.highlightCardZposition;
        }

        // Only x is interpolated; y and z snap to the target at once. Mathf.Lerp clamps, so the
        // last frame lands exactly on playerHand.x.
        while (t < duration)
        {
            t += Time.deltaTime;
            float newX = Mathf.Lerp(start.x, end.x, t / duration);

            Vector3 newPos = new Vector3(newX, end.y, end.z);
            hand[1].transform.position = newPos;

            yield return null;
        }

        // Game over is checked only after the new card has settled in the hand.
        CheckForGameOver();
    }

    public IEnumerator GiveLeftMostPlayerCardASlightBump()
    {
        float t = 0;
        // The current scale is the target: the card pops from half size back to it over 0.06 s.
        Vector3 endscale = hand[0].transform.localScale;
        float duration = 0.06f;

        float startSize = 0.5f;

        while (t < duration)
        {
            t += Time.deltaTime;
            float newSizeFactor = Mathf.Lerp(startSize, 1, t / duration);

            Vector3 newScale = endscale * newSizeFactor;
            hand[0].transform.localScale = newScale;

            yield return null;
        }
    }

    public IEnumerator DrawCard(Vector3 startPos, Vector3 endPos)
    {
        Transform moveme = hand[0].transform;

        // Each frame moves hand[0] 15·deltaTime of the remaining way to endPos, and stops once its
        // x is no more than 0.05 greater than startPos.x.
        while (moveme.position.x - startPos.x > .05f)
        {
            moveme.position = Vector3.Lerp(moveme.position, endPos, 15 * Time.deltaTime);
            yield return null;
        }

    }

    public Transform GetTransformForBottomCardInColumn(int columnIndex)
    {
        int bottomIndex = 0;
        // Scans down from row 0 and stops at the first hidden card; e.g. with rows 0–3 visible it
        // returns row 3, and an empty column returns row 0.
        for (int i = 0; i < cardsPerColumn; i++)
        {
            if (!cards[columnIndex, i].visible)
            {
                break;
            }
            bottomIndex = i;
        }

        return cards[columnIndex, bottomIndex].transform;
    }

    public void CountVisibleCardsInActiveColumn()
    {
        visibleCardsInActiveColumn = 0;
        // Counts the unbroken run of visible cards from row 0, at most cardsPerColumn, so the
        // overflow row is never counted. The count is also the index of the first free slot.
        for (int i = 0; i < cardsPerColumn; i++)
        {
            if (!cards[activeColumnIndex, i].visible)
            {
                break;
            }
            visibleCardsInActiveColumn++;
        }
    }

    public int CountVisibleCardsInColumn(int columnIndex)
    {
        int visible = 0;

        // The same count as CountVisibleCardsInActiveColumn, for any column and without changing
        // shared fields.
        for (int i = 0; i < cardsPerColumn; i++)
        {
            if (!cards[columnIndex, i].visible)
            {
                break;
            }
            visible++;
        }

        return visible;
    }

    private int CalculatePointsForDrop()
    {
        int points = 0;

        // Bombs and drops on empty columns score nothing. Otherwise a card earns 100 if it matches
        // the last visible card or is a joker; e.g. a 16 dropped on a column ending in 16 scores
        // 100.
        if (visibleCardsInActiveColumn > 0 && hand[1].GetCardType() != CardType.Bomb)
        {
            if (hand[1].GetCardValue() == cards[activeColumnIndex, visibleCardsInActiveColumn - 1].GetCardValue() || hand[1].GetCardType() == CardType.Joker)
            {
                points = 100;
            }
        }

        return points;
    }

    public void DropCardOnColumn(int columnIndex)
    {
        // All the methods that follow read activeColumnIndex and visibleCardsInActiveColumn, so
        // both must be set first.
        activeColumnIndex = columnIndex;
        CountVisibleCardsInActiveColumn();

        // The score is worked out from the column as it was before the card is placed.
        ScorePoints(CalculatePointsForDrop());

        if (hand[1].GetCardType() == CardType.Bomb)
        {
            DroppedBomb();
        }
        else
        {
            DroppedOtherCard();
        }
    }

    private void DroppedBomb()
    {
        // The column stays locked until BlowUpCard finishes with row 0.
        DisableColumn(activeColumnIndex);
        // Starts at the first free row, capped at 7; e.g. with 3 visible cards it starts at row 3
        // and works up to row 0, and a full column starts at row 7.
        StartCoroutine(DetonateBomb(activeColumnIndex, Mathf.Min(visibleCardsInActiveColumn, cardsPerColumn - 1)));
    }

    private void DroppedOtherCard()
    {
        // The first free slot; when the column holds 8 cards this is the overflow row 8.
        Card newCard = cards[activeColumnIndex, visibleCardsInActiveColumn];

        // Column not full: the dropped card is copied into the free slot and made visible.
        if (visibleCardsInActiveColumn < cardsPerColumn)
        {
            newCard.SetCardValue(hand[1].GetCardValue());
            newCard.SetCardType(hand[1].GetCardType());
            newCard.SetVisible(true);

            SaveGameState();
        }
        else
        {
            // Full column: the drop is accepted only if it matches the last card or is a joker,
            // and is then merged into that card from the overflow slot.
            Card oldCard = cards[activeColumnIndex, visibleCardsInActiveColumn - 1];

            if (oldCard.GetCardValue() == hand[1].GetCardValue() || hand[1].GetCardType() == CardType.Joker)
            {
                newCard.SetCardValue(hand[1].GetCardValue());
                newCard.SetCardType(hand[1].GetCardType());
                newCard.SetVisible(true);
                newCard.MergeWithCard(oldCard, 1);
            }
            else
            {
                // Tells the input side the drop was rejected because a full column's top card did
                // not match; the hidden overflow card is not resolved.
                inputController.matchedFound = false;
                return;
            }
        }

        // An accepted drop goes on to the merge check on the same two slots.
        ResolveActiveColumn();
    }

    public void ResolveActiveColumn()
    {
        Card newCard = cards[activeColumnIndex, visibleCardsInActiveColumn];

        // Compares the placed card with the card above it.
        if (visibleCardsInActiveColumn > 0)
        {
            Card oldCard = cards[activeColumnIndex, visibleCardsInActiveColumn - 1];

            // CHECK MERGE
            if (newCard.GetCardValue() == oldCard.GetCardValue() || newCard.GetCardType() == CardType.Joker)
            {
                DisableColumn(activeColumnIndex);
                UndoButton.SetActive(false);
                newCard.MergeWithCard(oldCard, 1);
            }
            else
            {
                // No merge: the drop can be undone, so the card is passed to the Undo button and
                // the column is unlocked.
                UndoButton.SetActive(true);
                UndoButton.StoreLastDroppedCard(newCard);
                EnableColumn(activeColumnIndex);
            }
        }
        else
        {
            // The first card in an empty column can be undone too; the column's lock flag is left
            // unchanged.
            UndoButton.SetActive(true);
            UndoButton.StoreLastDroppedCard(newCard);
        }

        SaveGameState();
        inputController.UpdateHighlightRects();
    }

    IEnumerator DetonateBomb(int columnIndex, int cardIndex)
    {
        float delayBetweenCards = 0.1f;
        // Cards go from the bottom row up, one every 0.1 s; each spin lasts 0.66 s, so several
        // overlap.
        for (int i = cardIndex; i >= 0; i--)
        {
            Card cardToKill = cards[columnIndex, i];
            StartCoroutine(BlowUpCard(cardToKill));

            yield return new WaitForSeconds(delayBetweenCards);
        }
    }

    IEnumerator BlowUpCard(Card card)
    {
        float t = 0;
        float duration = 0.66f;

        float rotationSpeed = 1215.3f;

        while (t < duration)
        {
            // Transform.Rotate works in degrees, so the card spins at 1215.3 degrees per second
            // about the y axis.
            card.transform.Rotate(Vector3.up * Time.deltaTime * rotationSpeed);
            t += Time.deltaTime;
            yield return null;
        }

        card.Reset();
        inputController.UpdateHighlightRects();

        // Row 0 is reset last, so reaching it means the whole column has been cleared and can be
        // unlocked.
        if (card.coordinate.y == 0)
        {
            EnableColumn((int)card.coordinate.x);
        }

        // Saved after every card, so an interrupted detonation keeps the cards already cleared.
        SaveGameState();
    }

    public void AllowInput(bool input)
    {
        handCollider.enabled = input;
    }

    IEnumerator WinAnim(Card card)
    {
        // Dragging is blocked for the whole animation.
        AllowInput(false);

        int counter = 0;
        int othercounter = 0;

        Vector3 startPos = card.transform.position;

        winParticles.Play();

        // 150 steps of at least 0.01 s each. The scale grows 0.5% per step, about 1.005^150 ≈ 2.1
        // times, while the card drifts toward (0, 1, -1.05).
        while (counter < 150)
        {
            card.transform.localScale += card.transform.localScale * 0.005f;
            card.transform.position += (new Vector3(0, 1, -1.05f) - card.transform.position) * 1 * Time.deltaTime;
            counter++;
            yield return new WaitForSeconds(0.01f);
        }

        // 25 steps that each shrink the card by 15%, leaving 0.85^25 ≈ 0.017 of the grown scale,
        // while it moves toward (2, -3, 3).
        while (othercounter < 25)
        {
            card.transform.localScale -= card.transform.localScale * 0.15f;
            card.transform.position += (new Vector3(2, -3, 3) - card.transform.position) * 3 * Time.deltaTime;
            othercounter++;
            yield return new WaitForSeconds(0.01f);
        }

        // Returns the card to its slot before Reset, then unlocks its column and refreshes the
        // highlights.
        card.transform.position = startPos;
        card.Reset();
        AllowInput(true);
        SaveGameState();
        EnableColumn((int)card.coordinate.x);
        inputController.UpdateHighlightRects();
    }

    public void SaveGameState()
    {
        SaveBoardState();
        SaveScoreAndHighScore();
        SavePlayerHand();
    }

    public void LoadGameState()
    {
        LoadBoardState();
        LoadScoreAndHighScore();
        LoadPlayerHand();
    }

    public void SaveBoardState()
    {
        for (int x = 0; x < cardColumns; x++)
        {
            for (int y = 0; y < cardsPerColumn; y++)
            {
                // Only rows 0–7 are written; the overflow row is never saved.
                int val = cards[x, y].GetCardValue();
                int enabled = cards[x, y].visible == true ? 1 : 0;
                int index = FindIndex(x, y);

                // Keys are the FindIndex number: e.g. "19" holds the value and "19active" the
                // visibility.
                PlayerPrefs.SetInt(index.ToString(), val);
                PlayerPrefs.SetInt(index.ToString() + "active", enabled);
            }
        }
    }

    void LoadBoardState()
    {
        for (int i = 0; i < cardsPerColumn * cardColumns; i++)
        {
            Vector2 coord = FindCoord(i);
            // FindCoord returns (row, column), so coord.y picks the column.
            Card card = cards[(int)coord.y, (int)coord.x];
            card.SetCardValue(PlayerPrefs.GetInt(i.ToString()));
            // Missing keys read as 0, which leaves the cell hidden with value 0.
            card.SetVisible(PlayerPrefs.GetInt(i.ToString() + "active") == 1 ? true : false);
        }
    }

    void MarketingSetup()
    {
        // 64 32 16 8 4 2 - -
        // 128 64 32 16 8 4 2 -
        // 256 128 64 32 16 8 4 2
        // 128 64 32 16 8 4 2 -

        int[] column1 = new int[] { 64, 32, 16, 8, 4, 2, 0, 0 };
        int[] column2 = new int[] { 128, 64, 32, 16, 8, 4, 2, 0 };
        int[] column3 = new int[] { 256, 128, 64, 32, 16, 8, 4, 2 };
        int[] column4 = new int[] { 128, 64, 32, 16, 8, 4, 2, 0 };

        MarketingSetupLayOutColumn(0, column1);
        MarketingSetupLayOutColumn(1, column2);
        MarketingSetupLayOutColumn(2, column3);
        MarketingSetupLayOutColumn(3, column4);

        // hand[1], the draggable card, gets a normal 2; hand[0], the next card, gets a joker 2.
        MarketingStartingHand(1, 2, CardType.Normal);
        MarketingStartingHand(0, 2, CardType.Joker);
    }

    void MarketingStartingHand(int i, int rank, CardType type)
    {
        hand[i].SetCardValue(rank);
        hand[i].SetCardType(type);
    }

    void MarketingSetupLayOutColumn(int column, int[] marketingCards)
    {
        // marketingCards needs at least cardsPerColumn entries.
        for (int i = 0; i < cardsPerColumn; i++)
        {
            Card card = cards[column, i];
            card.SetCardValue(marketingCards[i]);

            if (marketingCards[i] == 0)
            {
                card.SetVisible(false);
            }
            else
            {
                card.SetVisible(true);
            }
        }
    }

    void LoadPlayerHand()
    {
        for (int i = 0; i < hand.Length; i++)
        {
            string cardvalue = "hand" + i;
            string cardtype = "hand" + i + "type";

            int cardvaluestored = PlayerPrefs.GetInt(cardvalue);
            // A missing or zero value keeps the random value set in InitialHandDraw; a missing
            // type reads as enum value 0.
            if (cardvaluestored != 0)
            {
                hand[i].SetCardValue(cardvaluestored);
            }
            hand[i].SetCardType((CardType)PlayerPrefs.GetInt(cardtype));
        }
    }

    private void SavePlayerHand()
    {
        for (int i = 0; i < hand.Length; i++)
        {
            // With two hand cards the keys are "hand0", "hand0type", "hand1" and "hand1type".
            string handindexvalue = "hand" + i;
            string handindextype = "hand" + i + "type";

            PlayerPrefs.SetInt(handindexvalue, hand[i].GetCardValue());
            PlayerPrefs.SetInt(handindextype, (int)hand[i].GetCardType());
        }
    }

    public void CheckForGameOver()
    {
        // The game is never over while the draggable card is a joker or bomb.
        if (hand[1].GetCardType() != CardType.Normal)
        {
            return;
        }

        for (int i = 0; i < cardColumns; i++)
        {
            // Go through all the top cards
            Card topCard = cards[i, cardsPerColumn - 1];

            // Check if any truble...
            if (topCard.visible == false || topCard.GetCardValue() == hand[1].GetCardValue())
            {
                return;
            }
        }

        GameOver();
    }

    public void GameOver()
    {
        Debug.Log("Game over!");
        gameOverView.gameObject.SetActive(true);
    }

    public void RestartGame()
    {
        // Clearing, saving and then loading writes the empty board to PlayerPrefs and reads it
        // back. Scores are reset after the load so the loaded score does not replace 0.
        ClearBoard();
        SaveGameState();
        LoadGameState();
        ResetScores();
        inputController.UpdateHighlightRects();
    }

    private void ResetScores()
    {
        score = 0;
        SaveScoreAndHighScore();
        UpdateScoreTexts();
    }

    public void ClearBoard()
    {
        // The level and discarded-card counts in PlayerPrefs are zeroed as well.
        PlayerPrefs.SetInt(PLAYERPREFS_ID_LEVEL, 0);
        PlayerPrefs.SetInt(PLAYERPREFS_ID_DISCARDEDCARDS, 0);

        DrawNewHand();

        for (int x = 0; x < cardColumns; x++)
        {
            // Clears rows 0–7 only; the overflow row is left as it is.
            for (int y = 0; y < cardsPerColumn; y++)
            {
                cards[x, y].SetCardValue(0);
                cards[x, y].SetVisible(false);
            }
        }
    }

    private IEnumerator PlaceAnim(GameObject go)
    {
        int counter = 20;

        float pingPongSpeed;
        // counter runs from 19 down to 1, and only even values change the scale. For 18,
        // PingPong(0.2, 0.18) = 0.16, stretching y by 1.16; for 10 and for 2 the result is 0.
        while (counter > 1)
        {
            counter -= 1;
            pingPongSpeed = Mathf.PingPong(0.2f, 0.01f * counter);

            if (counter % 2 == 0)
                go.transform.localScale = new Vector3(anchorScale.x, anchorScale.y * (1 + pingPongSpeed), anchorScale.z);
            yield return null;
        }

        go.transform.localScale = anchorScale;
    }

    private void ScorePoints(int amount)
    {
        int oldScore = score;
        score += amount;
        // The high score field is raised before saving, but the on-screen high score changes only
        // when the count-up ends.
        TryUpdateHighscore();
        SaveScoreAndHighScore();

        StartCoroutine(LerpScoreText(oldScore, score));
    }

    private void UpdateScoreTexts()
    {
        hudTextScore.text = score.ToString();
        highScoreText.SetHighScore(highScore);
    }

    private IEnumerator LerpScoreText(int oldScore, int newScore)
    {
        float duration = 0.75f;
        float t = 0;

        while (t < duration)
        {
            t += Time.deltaTime;
            // The int cast truncates: counting from 0 to 100, the halfway point shows 50, and
            // because Lerp clamps the last frame shows 100.
            hudTextScore.text = ((int)Mathf.Lerp(oldScore, newScore, t / duration)).ToString();
            yield return null;
        }

        highScoreText.SetHighScore(highScore);
    }

    void LoadScoreAndHighScore()
    {
        score = PlayerPrefs.GetInt(PLAYERPREFS_ID_SCORE);
        highScore = PlayerPrefs.GetInt(PLAYERPREFS_ID_HIGHSCORE);
    }

    void SaveScoreAndHighScore()
    {
        PlayerPrefs.SetInt(PLAYERPREFS_ID_SCORE, score);
        // The score is compared with the stored high score rather than the field, so this method
        // only ever raises the stored value.
        if (score > PlayerPrefs.GetInt(PLAYERPREFS_ID_HIGHSCORE))
        {
            highScore = score;
            PlayerPrefs.SetInt(PLAYERPREFS_ID_HIGHSCORE, score);
        }
    }

    void TryUpdateHighscore()
    {
        if (score > highScore)
        {
            highScore = score;
        }
    }

    public void RewardedVideoFailed()
    {
    }

    public void RewardedVideoSuccessful()
    {
    }

    public Color GetColorForCardValue(int i)
    {
        Color color = Color.green;

        switch (i)
        {
            case 2:
                // Components are written on a 0–255 scale and divided by 255 to get Unity's 0–1
                // range.
                color = new Color(253, 255, 197, 255) / 255;
                break;

            case 4:
                color = new Color(189, 236, 163, 255) / 255;
                break;

            case 8:
                color = new Color(121, 190, 145, 255) / 255;
                break;

            case 16:
                color = new Color(10, 164, 137, 255) / 255;
                break;


            case 32:
                color = new Color(22, 133, 167, 255) / 255;
                break;

            case 64:
                color = new Color(25, 191, 196, 255) / 255;
                break;

            case 128:
                color = new Color(255, 222, 65, 255) / 255;
                break;

            case 256:
                color = new Color(255, 162, 173, 255) / 255;
                break;

            case 512:
                color = new Color(213, 88, 240, 255) / 255;
                break;

            case 1024:
                color = Color.white;
                break;

            case 2048:
                color = new Color(33, 49, 58, 255) / 255;
                break;

            case 4096:
                color = new Color(33, 49, 58, 255) / 255;
                break;

            // Values not listed, such as 0 for an empty card, get blue; every branch replaces the
            // starting green.
            default:
                color = Color.blue;
                break;

        }
        return color;
    }

    public int GetRandomCardValue()
    {
        // Random.Range with ints excludes the max, so indexes 0–9 are drawn: values 2 to 1024,
        // never 2048.
        return cardValues[Random.Range(0, cardValues.Length - 1)];
    }

    public int GetRandomCardValueForNewCard()
    {
        // Indexes 0–5, so values 2 to 64, each equally likely.
        return cardValues[Random.Range(0, 6)];
    }

    public bool IsColumnInteractable(int index)
    {
        // The index must be 0–3, since the flag array has four entries.
        return interactableColumns[index];
    }

    public void DisableColumn(int index)
    {
        interactableColumns[index] = false;
    }

    public void EnableColumn(int index)
    {
        interactableColumns[index] = true;
    }

    public void Win(Card c)
    {
        // The animation runs on its own, while the letter unlock and the analytics event happen at
        // once.
        StartCoroutine(WinAnim(c));

        dailyPuzzle.UnlockRandomLockedLetter();

        AnalyticsManager.instance.LogEvent2048();
    }

    public void PlaySound(int step)
    {
        float basePitch = 0.14f;
        // Pitch rises 0.01 per step from 0.14; e.g. step 6 plays at 0.20.
        soundsource.pitch = basePitch + step * 0.01f;
        soundsource.Play();
    }

    public void LayoutForBanner(int bannerHeight)
    {
        statusLabel.text = "Layouting for banner...";

        float screenHeight = (float)AdUtility.Height();

        // bannerHeight is an int divided by a float, so the ratio keeps its fraction; e.g. 100
        // over 2000 gives the banner the top 5% and ends the body at 0.95.
        bannerContainer.anchorMin = new Vector2(0, 1 - bannerHeight / screenHeight);
        bannerContainer.anchorMax = new Vector2(1, 1);

        bodyRect.anchorMax = new Vector2(1, 1 - bannerHeight / screenHeight);
    }
}
