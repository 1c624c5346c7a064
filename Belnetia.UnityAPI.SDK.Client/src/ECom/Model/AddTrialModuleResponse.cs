/*
 * Response from adding trial modules, carrying the license data that the service returns.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class AddTrialModuleResponse : UnityAPIResponse
	{

		public AddTrialModuleResponse_License License { get; set; }

	}
}
