using System.Text.Json;
using TalleRex.EnterpriseServer.Base.Google;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Base.GoogleApi
{
}
