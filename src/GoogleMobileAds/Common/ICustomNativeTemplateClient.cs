using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Per-platform access to one loaded custom template ad. The keys for GetText and
    /// GetImageByteArray come from GetAvailableAssetNames.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        /// <summary>
        /// Returns the image bytes as an array.
        /// </summary>
        /// <returns>The image byte array.</returns>
        /// <param name="key">Key.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets all of the ad's available assets by name.
        /// </summary>
        /// <returns>All of the available asset names.</returns>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Returns the string value associated with the specified key.
        /// </summary>
        /// <returns>The string value associated with the specified key.</returns>
        /// <param name="key">Key.</param>
        string GetText(string key);

        /// <summary>
        /// Performs the click.
        /// </summary>
        /// <param name="assetName">The asset name.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Records the impression.
        /// </summary>
        void RecordImpression();
    }
}
