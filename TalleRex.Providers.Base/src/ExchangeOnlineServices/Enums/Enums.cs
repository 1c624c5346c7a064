/*
 * Defines two enums, for dial plan URI types and for rich text format use; both start at 0.
 */
namespace TalleRex.Providers.ExchangeOnlineServices.Enums
{
    public enum ExchangeOnlineUmDialPlanUriTypes : int
    {
        TelExtn = 0,
        E164 = 1,
        SipName = 2
    }

    public enum UseMapiRichTextFormats : int
    {
        Never = 0,
        Always = 1,
        UseDefaultSettings = 2
    }
}
