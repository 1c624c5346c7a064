using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
