/*
 * The single product line in an update order: partner product id, seat count, optional prices and
 * dates, and the modules to set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public class UpdateLicenseRequest_Item
   {
       public string PartnerProductId { get; set; } 
       [Required]
       public int Seats { get; set; } 
       /// <summary>
       /// Prices and dates are nullable so they can be left unset, while Seats always holds a
       /// value.
       /// </summary>
       public float? ListPrice { get; set; } 
       public float? UnitPrice { get; set; } 
       public DateTime? StartDate { get; set; } 
       public DateTime? ExpirationDate { get; set; } 
       public IEnumerable<UpdateLicenseRequest_Module> Modules { get; set; }

   }

}
