using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using OpenAI.Chat;
using System.Collections.Frozen;
using System.Net.Mail;
using static System.Runtime.InteropServices.JavaScript.JSType;
using AccountInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.AccountInfo;
using DeviceInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
