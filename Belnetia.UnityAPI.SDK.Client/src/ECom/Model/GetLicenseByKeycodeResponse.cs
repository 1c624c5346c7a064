/*
 * Response to the keycode lookup; its License property comes from GetLicenseResponse.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class GetLicenseByKeycodeResponse :  GetLicenseResponse 
	{
		public GetLicenseByKeycodeResponse() : base() {}
    }
}
