namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The gender of the user an ad is requested for.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// As the first member, Unknown is the default for an unset Gender.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
