/*
 * Serves an account statement as a PDF for a subscription and user, but only when the two-factor
 * manager reports the caller as authenticated. Any other request gets a 302 Found that points at
 * the default theme logo. The bytes come from the enterprise server ecommerce service and are
 * returned unchanged as application/pdf.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers.SubscriptionsReport
{
	/// <summary>
	/// AccountStatementPdfController
	/// </summary>
	public class EcAccountStatementPdfController : System.Web.Http.ApiController
	{
		/// <summary>
		/// Returns the account statement as a PDF document
		/// </summary>
		/// <param name="subscriptionId"></param>
		/// <param name="userId"></param>
		/// <returns></returns>
		public HttpResponseMessage Get(int subscriptionId, int userId)
		{
			var authManager = new TwoFactorAuthManager();
			if (authManager.IsAuthenticated())
			{
				const string responseType = "application/pdf";

				//Working with components Starting........
				var service = new esEcommerce();
				// The proxy is configured before GetAccountStatementPdf, which takes userId first
				// and subscriptionId second.
				PortalUtils.ConfigureEnterpriseServerProxy(service);

				//Response object to simulate the download of a document
				var response = new HttpResponseMessage(System.Net.HttpStatusCode.OK);

				//Download the report as an array of bytes
				var bytes = service.GetAccountStatementPdf(userId, subscriptionId);
				response.Content = new ByteArrayContent(bytes);
				response.Content.Headers.ContentType = new MediaTypeHeaderValue(responseType);

				return response;
			}

			return GetDefaultResult();
		}

		/// <summary>
		/// Redirects to the default logo image
		/// </summary>
		/// <returns></returns>
		private HttpResponseMessage GetDefaultResult()
		{
			// Url.Content resolves the ~/ logo path for the Location header of the redirect.
			var response = Request.CreateResponse(System.Net.HttpStatusCode.Found);
			response.Headers.Location = new System.Uri(Url.Content("~/App_Themes/Default/images/logo.png"));
			return response;
		}
	}
}
