using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
