using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
