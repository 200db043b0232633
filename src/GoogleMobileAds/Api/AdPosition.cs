namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The ad position used to place an ad within a UIView.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// A banner ad placed at the top of the screen.
        /// </summary>
        Top,

        /// <summary>
        /// A banner ad placed at the bottom of the screen.
        /// </summary>
        Bottom,

        /// <summary>
        /// A banner ad placed at the top-left corner of the screen.
        /// </summary>
        TopLeft,

        /// <summary>
        /// A banner ad placed at the top-right corner of the screen.
        /// </summary>
        TopRight,

        /// <summary>
        /// A banner ad placed at the bottom-left corner of the screen.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// A banner ad placed at the bottom-right corner of the screen.
        /// </summary>
        BottomRight,

        /// <summary>
        /// A banner ad horizontally centered, with the top edge of the ad aligning with
        /// the vertical center of the view.
        /// </summary>
        Center
    }
}
