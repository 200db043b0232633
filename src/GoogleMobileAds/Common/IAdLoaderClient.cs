using UnityEngine;

using System;

using GoogleMobileAds.Api;
namespace GoogleMobileAds.Common
{
    /// <summary>
    /// LoadAd returns nothing. Success and failure are reported only through these two events.
    /// </summary>
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads the native ad with the specified request.
        /// </summary>
        /// <param name="request">Request.</param>
        void LoadAd(AdRequest request);
    }
}
