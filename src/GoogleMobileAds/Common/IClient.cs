/*
 * Defines the interfaces that separate the public ads API from each platform's code. One covers
 * global initialization with an app id and app-wide audio and background settings. One loads ads
 * from a request and reports failure or a loaded custom native template through events. The third
 * reads a custom native template's assets by name and reports clicks and impressions.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Interface for MobileAds client.
    public interface IMobileAdsClient
    {
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);

        void SetiOSAppPauseOnBackground(bool pause);
    }

    // Interface for AdLoader client.
    public interface IAdLoaderClient
    {
        event System.EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;


        event System.EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads an ad using this AdLoader.
        /// </summary>
        /// <param name='request'>
        /// A request to load an ad into this AdLoader.
        /// </param>
        void LoadAd(AdRequest request);
    }

    // Interface for native custom templates client.
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        /// <summary>
        /// Image assets come back as raw bytes keyed by asset name, and the caller decodes them.
        /// </summary>
        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
