/*
 * Abstract base for license update requests: the keycode and id requests add the license selector,
 * and both share this required order.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{
   public abstract class UpdateLicenseRequest 
   {
       [Required]
       public UpdateLicenseRequest_Order Order { get; set; }

   }

}
