using TalleRex.EnterpriseServer.Base.Google;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Base.GoogleApi
{
}
