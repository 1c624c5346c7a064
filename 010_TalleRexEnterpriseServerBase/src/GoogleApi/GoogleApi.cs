using System.Text.Json;
using TalleRex.EnterpriseServer.Base.Google;
using TalleRex.EnterpriseServer.Base.Google.V3;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.GoogleApi.Admin;

namespace TalleRex.EnterpriseServer.Base.GoogleApi
{
}
