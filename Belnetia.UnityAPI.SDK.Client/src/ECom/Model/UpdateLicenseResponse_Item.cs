/*
 * One line of the order returned after an update, tying the product, counts, term and float prices
 * to the license id and keycode, along with its modules.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{
   public class UpdateLicenseResponse_Item
   {
       public string ProductId { get; set; } 
       public int Quantity { get; set; } 
       public int Seats { get; set; } 
       public int Years { get; set; } 
       public float ListPrice { get; set; } 
       public float UnitPrice { get; set; } 
       public int LicenseId { get; set; } 
       public string Keycode { get; set; } 
       public IEnumerable<UpdateLicenseResponse_Module> Modules { get; set; }
   }

}
