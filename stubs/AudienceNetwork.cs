// Stand-in for Facebook Audience Network (AudienceNetwork, AudienceNetwork.Utility). No ad service is
// reached: a banner loads at once and reports it to AdViewDidLoad; nothing is drawn.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize { BANNER_HEIGHT_50 }

    public enum AdPosition { TOP }

    public delegate void FBAdViewBridgeCallback();

    public delegate void FBAdViewBridgeErrorCallback(string error);

    public sealed class AdView : IDisposable
    {
        readonly string placementId;
        bool loaded, disposed;

        public FBAdViewBridgeCallback AdViewDidLoad;
        public FBAdViewBridgeCallback AdViewWillLogImpression;
        public FBAdViewBridgeCallback AdViewDidClick;
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError;

        public AdView(string placementId, AdSize size) { this.placementId = placementId; }

        public void Register(GameObject gameObject) { }

        /// <summary>
        /// AdViewDidLoad runs inside this call, before LoadAd returns. The real SDK loads over the
        /// network and reports back later.
        /// </summary>
        public void LoadAd()
        {
            loaded = true;
            AdViewDidLoad?.Invoke();
        }

        public bool Show(AdPosition position)
        {
            Debug.Log("Banner " + placementId + " shown at " + position);
            return IsValid();
        }

        public bool IsValid() { return loaded && !disposed; }

        public void Dispose() { disposed = true; }

        public static implicit operator bool(AdView view) { return !ReferenceEquals(view, null) && !view.disposed; }
    }
}

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        /// <summary>The screen's height in pixels.</summary>
        public static double Height() { return Screen.height; }
    }
}
