namespace TalleRex.Providers.Base.ExchangeOnlineServices.Enums
{
    /// <summary>
    /// Summary description for UseMapiRichTextFormats
    /// </summary>
    public enum UseMapiRichTextFormats
    {
        /// <summary>
        /// Never is zero, so an unset value of this type reads as Never.
        /// </summary>
        Never,
        Always,
        UseDefaultSettings
    }
}
