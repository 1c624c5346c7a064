/*
 * One module to set on an updated license, named by its code, together with its seat count, both
 * marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public class UpdateLicenseRequest_Module
   {
       [Required]
       public int Seats { get; set; } 
       [Required]
       public string Code { get; set; }

   }

}
