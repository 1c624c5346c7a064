/*
 * Update request that selects the license by numeric id, adding that id to the required order it
 * inherits.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public  class UpdateLicenseByLicenseIdRequest  : UpdateLicenseRequest
   {
       [Required]
       public int LicenseId { get; set; }
   }

}
