// The provider contract that the server agent's "OCSEdgeServer" service calls (cast from its configured provider).
// Its members are the calls of TalleRex.Server's controller.
using System;

namespace TalleRex.Providers.OCS
{
    public interface IOCSEdgeServer
    {
        void AddDomain(string domainName);
        void DeleteDomain(string domainName);
    }
}
