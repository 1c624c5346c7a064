using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Providers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Context;
using TalleRex.Providers;
using TalleRex.Providers.Base;
using System.Collections.Concurrent;

namespace TalleRex.EnterpriseServer.Base.EmailTriage
{
}
