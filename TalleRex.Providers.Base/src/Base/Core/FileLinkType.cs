/*
 * Link kind: Hard (0) or Soft (1).
 */
namespace TalleRex.Providers.Base.Core
{
    public enum FileLinkType
    {
        Hard,
        Soft
    }
}
