using TalleRex.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
