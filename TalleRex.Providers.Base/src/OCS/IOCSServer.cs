// The OCS server contract that the server agent's "OCSServer" service (TalleRex.Providers.WebServices) casts its provider to; its members are
// the calls of TalleRex.Server's OCSServerController. OCSUser is the user settings answer.
using System;

namespace TalleRex.Providers.OCS
{
    public interface IOCSServer
    {
        string CreateUser(string userUpn, string userDistinguishedName);
        TalleRex.Providers.HostedSolution.OCSUser GetUserGeneralSettings(string instanceId);
        void SetUserGeneralSettings(string instanceId, bool enabledForFederation, bool enabledForPublicIMConectivity, bool archiveInternalCommunications, bool archiveFederatedCommunications, bool enabledForEnhancedPresence);
        void DeleteUser(string instanceId);
        void SetUserPrimaryUri(string instanceId, string userUpn);
    }
}

namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    public class OCSUser
    {
    }
}
