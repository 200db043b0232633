namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The native ad types supported.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// A template ad allows the publisher to define the native ad's style.
        /// </summary>
        CustomTemplate
    }
}
