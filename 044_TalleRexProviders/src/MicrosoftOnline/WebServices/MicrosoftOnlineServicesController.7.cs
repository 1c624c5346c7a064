using System.Web.Http;

using System.CodeDom.Compiler;

using TalleRex.Core.Web;
using TalleRex.Providers.MicrosoftOnline;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	public partial class MicrosoftOnlineServicesController : ApiController
	{
		public partial class GetAccountArgs
		{
			/// <summary>
			/// Lowercase name matches the JSON field the client sends in the request body.
			/// </summary>
			public string identity { get; set; }
		}
	}
}
