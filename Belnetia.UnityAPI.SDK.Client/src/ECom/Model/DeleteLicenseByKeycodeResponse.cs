/*
 * Response to deleting a license by keycode; it adds nothing to UnityAPIResponse.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class DeleteLicenseByKeycodeResponse : UnityAPIResponse
	{
		public DeleteLicenseByKeycodeResponse() : base() {}
	}
}
