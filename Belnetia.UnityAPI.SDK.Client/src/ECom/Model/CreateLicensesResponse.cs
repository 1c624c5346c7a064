/*
 * Response to a create-licenses call, carrying the order that the service returns.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesResponse : UnityAPIResponse
	{

		public CreateLicensesResponse_Order Order { get; set; }

	}
}
