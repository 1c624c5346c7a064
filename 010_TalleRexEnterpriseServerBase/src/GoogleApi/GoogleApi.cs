using System.Text.Json;
using TalleRex.EnterpriseServer.Base.Google;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.GoogleApi.Admin;

namespace TalleRex.EnterpriseServer.Base.GoogleApi
{
}
