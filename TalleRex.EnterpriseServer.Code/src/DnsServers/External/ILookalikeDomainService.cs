/*
 * Declares an async lookalike-domain check for a domain under an organization item, plus an
 * internal enum of lookalike signal kinds.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface ILookalikeDomainService
    {
        Task<LookalikeDomainResult> CheckLookalikeDomainAsync(int orgItemId, string domain);
    }

    internal enum LookalikeSignalKind
    {
        Homoglyph,
        EmbeddedTarget,
        AddedWord,
        EditDistance1,
        TldSwap,
        EditDistance2
    }
}
