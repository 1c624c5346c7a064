/*
 * Three choices for an Entra join: join, skip, or disjoin and rejoin.
 */
using TalleRex.Desktop.Agent.Common.Service.Setting;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    internal enum EntraJoinAction
    {
        Join = 0,
        SkipJoin = 1,
        DisjoinAndRejoin = 2,
    }
}
