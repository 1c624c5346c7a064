using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers;
using TalleRex.Providers.Base;
using System.Collections.Concurrent;

namespace TalleRex.EnterpriseServer.Base.EmailTriage
{
}
