/*
 * Defines value sets for the ads API: banner placement on screen, mediation adapter readiness,
 * user gender and native ad kinds. They are plain enums with no behaviour.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents a positon of the View.
    /// </summary>
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    /// <summary>
    /// Represents the states that a mediation adapter can be in.
    /// </summary>
    public enum AdapterState
    {
        /// <summary>
        /// NotReady is 0, so it is the value an unset field holds.
        /// </summary>
        NotReady,

        Ready,
    }

    /// <summary>
    /// Specifies the gender of the user.
    /// </summary>
    public enum Gender
    {
        Unknown,

        Male,

        Female
    }

    /// <summary>
    /// Specifies the native ad type.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate,
    }
}
