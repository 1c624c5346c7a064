/*
 * Sort direction; the default 0 is ascending, 1 descending.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public enum OrderDirection
    {
        Asc = 0,
        Desc = 1
    }
}
