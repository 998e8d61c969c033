using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Monetization;

/// <summary>
/// Persistent singleton that shows Unity Ads rewarded videos for undo and discard, and an Audience
/// Network banner at the top of the game scene.
/// </summary>
public class AdManager : MonoBehaviour
{
    private string store_id_appstore = "YOUR_APPSTORE_GAME_ID";
    private string store_id_googleplay = "YOUR_GOOGLEPLAY_GAME_ID";

    private string facebook_banner_placement_id_android = "YOUR_FACEBOOK_ANDROID_BANNER_PLACEMENT_ID";
    private string facebook_banner_placement_id_ios = "YOUR_FACEBOOK_IOS_BANNER_PLACEMENT_ID";

    private string active_platform_id = "";
    private string active_banner_id = "";

    public int bannerHeight = 50;

    private AdPlacementID requestedAd = AdPlacementID.none;

    [HideInInspector] public static AdManager instance;

    public int bannerRefreshInterval = 30;


    public bool wantsToShowDiscardVideo = false;
    public bool wantsToShowUndoVideo = false;

    public bool isRunningAd = false;


    [HideInInspector] private float timeSinceLastBannerRefresh = 0f;

    private AudienceNetwork.AdView adView;
    private ScreenOrientation currentScreenOrientation;

    void Awake()
    {
        // The first instance becomes the shared one; any later copy destroys its own GameObject and
        // initializes nothing.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);

        // Must run before Initialize, because it sets the game ID that Initialize uses.
        DetectActivePlatform();
        // The second argument turns test mode off.
        Monetization.Initialize(active_platform_id, false);
        Debug.Log("Initialized Monetization SDK for platform: " + active_platform_id);
    }

    void OnEnable()
    {
        Debug.Log("Enabled admanager");
        // Each scene load is checked, so a banner can be restored whenever the Game scene opens
        // again.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Debug.Log("Loaded scene " + scene.name);
        // isShowingBannerAd is only set after a banner has loaded, so the first banner has to be
        // requested elsewhere.
        if (GameManager.instance.isShowingBannerAd && scene.name == "Game")
        {
            RequestBannerAd();
        }
    }

    // The Game ID is different for each build target
    private void DetectActivePlatform()
    {
        RuntimePlatform platform = Application.platform;
        switch (platform)
        {
            case RuntimePlatform.Android:
                {
                    active_platform_id = store_id_googleplay;
                    active_banner_id = facebook_banner_placement_id_android;
                    break;
                }
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.tvOS:
                {
                    active_platform_id = store_id_appstore;
                    active_banner_id = facebook_banner_placement_id_ios;
                    break;
                }
            default:
                {
                    // The editor and any other platform fall back to the App Store IDs.
                    active_platform_id = store_id_appstore;
                    active_banner_id = facebook_banner_placement_id_ios;
                    // note these IDs are used for development
                    break;
                }
        }
    }

    // Checks and updates bools for whether ads are available for ad types that have "bonus" perks if rewarded ads are watched
    public void RefreshReadyAds()
    {
        wantsToShowDiscardVideo = IsAdPlacementReady(AdPlacementID.discardVideo);
        wantsToShowUndoVideo = IsAdPlacementReady(AdPlacementID.undoVideo);
    }

    // Passed an AdPlacementID enum, check against Unity Ads servers to see if one is ready
    public bool IsAdPlacementReady(AdPlacementID ad)
    {
        // The enum member name is used as the Unity Ads placement ID, so the names must match the
        // dashboard placements.
        if (Application.internetReachability != NetworkReachability.NotReachable && Monetization.IsReady(ad.ToString()))
        {
            return true;
        }
        Debug.Log(ad.ToString() + " is not ready");
        return false;
    }

    // Passed an AdPlacementID enum, play the corresponding placement video
    public void TryShowAd(AdPlacementID ad)
    {
        // Recorded even when there is no network, so it reflects the last request rather than the
        // last ad shown.
        requestedAd = ad;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            switch (ad)
            {
                case AdPlacementID.discardVideo:
                    TryShowDiscardAd();
                    break;
                case AdPlacementID.undoVideo:
                    TryShowUndoAd();
                    break;
            }
        }
        else if (ad == AdPlacementID.undoVideo)
        {
            wantsToShowUndoVideo = false;
        }
        else
        {
            wantsToShowDiscardVideo = false;
        }
    }

    private void TryShowDiscardAd()
    {
        string placementId = AdPlacementID.discardVideo.ToString();
        ShowAdCallbacks options = new ShowAdCallbacks();
        options.finishCallback = DiscardVideoCallbackHandler;

        if (Monetization.IsReady(placementId))
        {
            ShowAdPlacementContent ad = null;
            // The cast gives null for any content that is not a video, and then nothing is shown.
            ad = Monetization.GetPlacementContent(placementId) as ShowAdPlacementContent;

            if (ad != null)
            {
                // Cleared only by the finish callback.
                isRunningAd = true;
                ad.Show(options); // Hand callback methods to placement content for closer tracking
            }
        }
        else
        {
            Debug.Log("Ad not ready.");
        }
    }

    private void TryShowUndoAd()
    {
        string placementId = AdPlacementID.undoVideo.ToString();
        ShowAdCallbacks options = new ShowAdCallbacks();
        options.finishCallback = UndoVideoCallbackHandler;

        if (Monetization.IsReady(placementId))
        {
            ShowAdPlacementContent ad = null;
            ad = Monetization.GetPlacementContent(placementId) as ShowAdPlacementContent;

            if (ad != null)
            {
                isRunningAd = true;
                ad.Show(options); // Hand callback methods to placement content for closer tracking
            }
        }
        else
        {
            Debug.Log("Ad not ready.");
        }
    }



    // Callback for "Undo Video" before undoing
    void UndoVideoCallbackHandler(ShowResult showResult)
    {
        // Failed and Skipped both count as no reward; only Finished performs the undo.
        isRunningAd = false;
        switch (showResult)
        {
            case ShowResult.Failed:
                GameSceneDirector.instance.RewardedVideoFailed();
                break;
            case ShowResult.Skipped:
                GameSceneDirector.instance.RewardedVideoFailed();
                break;
            case ShowResult.Finished:
                GameSceneDirector.instance.UndoButton.ActuallyUndo();
                break;
        }
    }

    // Callback for "Discard Video" before allowing the player to discard the current card
    void DiscardVideoCallbackHandler(ShowResult showResult)
    {
        // Only Finished grants the discard; any other result reports a failed video.
        isRunningAd = false;
        switch (showResult)
        {
            case ShowResult.Failed:
                GameSceneDirector.instance.RewardedVideoFailed();
                break;
            case ShowResult.Skipped:
                GameSceneDirector.instance.RewardedVideoFailed();
                break;
            case ShowResult.Finished:
                GameSceneDirector.instance.discard.Reset();
                break;
        }
    }

    /// <summary>
    /// Audience Network gets the platform banner ID for every placement, Unity Ads gets an empty
    /// string, and any other provider gets a message instead of an ID.
    /// </summary>
    public string GetPlacementID(AdPlacement placement, AdProvider provider)
    {
        string result = "";

        if (provider == AdProvider.FacebookAudienceNetwork)
        {
            switch (placement)
            {
                case AdPlacement.banner:
                case AdPlacement.interstitial: // For testing, just use the banner IDs - placementIDs come from FB
                default:
                    {
                        result = active_banner_id;
                        break;
                    }
            }
        }
        else if (provider != AdProvider.UnityAds)
        {
            return "Cannot find provider or placement";
        }

        return result;
    }

    // Call this to retrieve an FB ad and start displaying it (on the current scene for now)
    public void RequestBannerAd()
    {
        // The previous view is disposed first, so repeated requests replace the banner instead of
        // stacking them.
        if (adView)
        {
            adView.Dispose();
        }

        Debug.Log("Requesting new banner");
        string placement_id = GetPlacementID(AdPlacement.banner, AdProvider.FacebookAudienceNetwork);
        GameSceneDirector.instance.statusLabel.text = "Loading Banner with ID " + placement_id + "...";

        // Create a banner's ad view with a unique placement ID (generate your own on the Facebook app settings).
        // Use different ID for each ad placement in your app.
        adView = new AudienceNetwork.AdView(placement_id, AudienceNetwork.AdSize.BANNER_HEIGHT_50);

        // Register the ad view's delegate to be the GameObject.
        adView.Register(gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        adView.AdViewDidLoad = (delegate ()
        {
            // Layout is shifted before Show so the game content clears the banner; bannerHeight
            // should match BANNER_HEIGHT_50.
            StartShowingBannerAd();
            currentScreenOrientation = Screen.orientation;
            adView.Show(AudienceNetwork.AdPosition.TOP);

            string valid = adView.IsValid() ? "valid" : "invalid";
            Debug.Log("Loaded and now displaying banner");
            GameSceneDirector.instance.statusLabel.text = "Banner loaded w/ id " + placement_id + " and is " + valid + ".";
        });
        adView.AdViewDidFailWithError = (delegate (string error)
        {
            GameSceneDirector.instance.statusLabel.text = "Banner failed to load with error: " + error;
        });
        adView.AdViewWillLogImpression = (delegate ()
        {
            GameSceneDirector.instance.statusLabel.text = "Banner logged impression.";
        });
        adView.AdViewDidClick = (delegate ()
        {
            GameSceneDirector.instance.statusLabel.text = "Banner clicked.";

        });

        // Initiate a request to load an ad.
        adView.LoadAd();
    }

    // Tell the game manager to start displaying a new banner ad
    private void StartShowingBannerAd()
    {
        // The flag stays in GameManager across scene loads, which is what OnSceneLoaded checks.
        GameManager.instance.isShowingBannerAd = true;
        GameSceneDirector.instance.LayoutForBanner(bannerHeight);
    }

    // Stop displaying the banner ad
    public void StopShowingBannerAd()
    {
        if (adView)
        {
            adView.Dispose();
        }
        UnityEngine.Debug.Log("Banner was destroyed!");
    }
}
