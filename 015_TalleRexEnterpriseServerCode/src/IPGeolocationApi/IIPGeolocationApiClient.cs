using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Exceptions;
using TalleRex.EnterpriseServer.Base.IPGeolocationApi;
using TalleRex.EnterpriseServer.Code.Security;
using TalleRex.EnterpriseServer.Code.Settings;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace TalleRex.EnterpriseServer.Code.IPGeolocationApi
{
	using Microsoft.AspNetCore.Http;
	using TalleRex.EnterpriseServer.Code.Helpers;
	using TalleRex.EnterpriseServer.Code.Log;
	using TalleRex.EnterpriseServer.Code.SystemLibrary;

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
