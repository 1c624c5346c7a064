/*
 * Response to createTrial, carrying the trial license that the service returns.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateTrialLicensesResponse : UnityAPIResponse
	{

		public CreateTrialResponse_License License { get; set; }

	}
}
