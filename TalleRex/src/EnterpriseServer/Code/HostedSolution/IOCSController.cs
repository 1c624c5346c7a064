/*
 * Declares OCS operations: adding and removing domains on edge servers, creating, listing,
 * counting and deleting users, and reading or writing their general settings. Users are created
 * from an int accountId but are addressed by a string instanceId for settings and deletion.
 * AddDomain and DeleteDomain each come in two overloads, one taking an itemId and one taking
 * OCSEdgeServer arrays directly.
 */
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public interface IOCSController
    {
        void DeleteDomain(int itemId, string domainName);

        void DeleteDomain(string domainName, OCSEdgeServer[] edgeServers);

        void AddDomain(string domainName, OCSEdgeServer[] edgeServers);

        void AddDomain(string domainName, int itemId);

        OCSUserResult CreateOCSUser(int itemId, int accountId);

        OCSUsersPagedResult GetOCSUsers(int itemId, string sortColumn, string sortDirection, string name, string email, int startRow, int count);

        IntResult GetOCSUsersCount(int itemId, string name, string email);

        ResultObject DeleteOCSUser(int itemId, string instanceId);

        OCSUser GetUserGeneralSettings(int itemId, string instanceId);

        void SetUserGeneralSettings(int itemId, string instanceId, bool enabledForFederation, bool enabledForPublicIMConnectivity, bool archiveInternalCommunications, bool archiveFederatedCommunications, bool enabledForEnhancedPresence);
    }
}
