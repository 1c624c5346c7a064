/*
 * Common base for both single-license lookups, holding the returned license.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class GetLicenseResponse : UnityAPIResponse
	{

		public GetLicenseResponse_License License { get; set; }

	}
}
