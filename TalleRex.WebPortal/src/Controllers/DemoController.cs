/*
 * Web API endpoints. Get reports whether the caller passed the two-factor check and, if so,
 * returns the current portal user's names and company as a string dictionary. AreYouReady answers
 * any POST with a fixed true flag.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;

namespace TalleRex.WebPortal.Controllers
{
	/// <summary>
	/// demo controller
	/// </summary>
	public class DemoController : ApiController
	{
		/// <summary>
		/// If the user is authenticated, returns his user names and company name.
		/// Otherwise returns IsAuthenticated set to False.
		/// </summary>
		/// <returns></returns>
		public object Get()
		{
			var userInfo = new Dictionary<string, string>();
			var authManager = new TwoFactorAuthManager();
			if (authManager.IsAuthenticated())
			{
				var user = global::TalleRex.Portal.PortalUtils.GetCurrentUser();
				// Both keys are stored, because the dictionary uses the default case-sensitive
				// comparer and treats "Username" and "UserName" as separate entries.
				userInfo["Username"] = user.Username;
				userInfo["UserName"] = user.UserName;
				userInfo["CompanyName"] = user.CompanyName;
			}
			else
			{
				userInfo["IsAuthenticated"] = "False";
			}

			return userInfo;
		}

		/// <summary>
		/// Confirms that the server is ready
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		public object AreYouReady()
		{
			return new
			{
				Respose = true
			};
		}
	}
}
