using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Outlook;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Usage;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.ResultObjects.Usage;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
