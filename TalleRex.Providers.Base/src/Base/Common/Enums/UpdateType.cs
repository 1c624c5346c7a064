/*
 * Whether an update adds or removes; Add is the default zero value.
 */
namespace TalleRex.Providers.Base.Common.Enums
{
    public enum UpdateType
    {
        Add,
        Remove
    }
}
