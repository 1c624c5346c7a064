/*
 * Update request that selects the license by keycode, adding a required keycode to the required
 * order it inherits.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public  class UpdateLicenseByKeycodeRequest   : UpdateLicenseRequest
   {
       [Required]
       public string Keycode { get; set; }
   }

}
