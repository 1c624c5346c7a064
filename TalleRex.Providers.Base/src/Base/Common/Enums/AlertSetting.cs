/*
 * Alert option with NotDefined as the zero default, plus Yes, No and SystemPolicy.
 */
namespace TalleRex.Providers.Base.Common.Enums
{
    public enum AlertSetting
    {
        NotDefined,
        Yes,
        No,
        SystemPolicy
    }
}
