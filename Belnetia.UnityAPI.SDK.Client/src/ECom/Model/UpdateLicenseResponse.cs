/*
 * Response to a license update, adding the resulting order to whatever the shared response base
 * carries.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public  class UpdateLicenseResponse : UnityAPIResponse
   {
       public UpdateLicenseResponse_Order Order { get; set; }
   }

}
