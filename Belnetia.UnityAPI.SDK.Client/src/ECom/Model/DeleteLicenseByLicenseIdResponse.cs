/*
 * Response to deleting a license by id; it adds no members to UnityAPIResponse.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class DeleteLicenseByLicenseIdResponse : UnityAPIResponse
	{
		public DeleteLicenseByLicenseIdResponse() : base() {}
	}
}
