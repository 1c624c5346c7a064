using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using static Microsoft.IdentityModel.JsonWebTokens.JsonWebTokenFacts.Payload;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
