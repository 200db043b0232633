namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Per-platform entry point for SDK-wide settings. Initialize takes the app id. The volume and
    /// mute calls are not tied to any single ad, and the pause setting applies only on iOS.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initialize the Mobile Ads SDK with the specified appId.
        /// </summary>
        /// <param name="appId">App identifier.</param>
        void Initialize(string appId);

        /// <summary>
        /// Sets the application volume.
        /// </summary>
        /// <param name="volume">Volume.</param>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Sets the application muted.
        /// </summary>
        /// <param name="muted">If set to <c>true</c> muted.</param>
        void SetApplicationMuted(bool muted);

        /// <summary>
        /// Pause the Banner ad when the app resigns active.
        /// </summary>
        /// <param name="pause">iOS only. If set to <c>true</c> then banner ad should pause when app is in background.</param>
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
