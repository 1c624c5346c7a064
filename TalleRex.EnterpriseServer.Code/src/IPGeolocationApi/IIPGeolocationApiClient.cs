using TalleRex.EnterpriseServer.Base.IPGeolocationApi;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace TalleRex.EnterpriseServer.Code.IPGeolocationApi
{
	using Microsoft.AspNetCore.Http;
	using TalleRex.EnterpriseServer.Code.Log;

	/// <summary>
	/// Client for the IP geolocation API. Looks up one IP and returns an
	/// IPGeolocationApiMainRecord.
	/// </summary>
	public interface IIPGeolocationApiClient
	{
		/// <summary>
		/// Looks up geolocation for one IP address. Pass logApiErrors false to not log API errors.
		/// </summary>
		IPGeolocationApiMainRecord LookupIPAddress(string ipAddress, bool logApiErrors = true);
	}
}
