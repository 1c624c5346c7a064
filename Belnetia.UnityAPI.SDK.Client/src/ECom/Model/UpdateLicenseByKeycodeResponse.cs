/*
 * Response to an update by keycode, with no members beyond those UpdateLicenseResponse and its
 * base declare.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public  class UpdateLicenseByKeycodeResponse : UpdateLicenseResponse
   {
   }

}
