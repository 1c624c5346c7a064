/*
 * Describes one line of a looked-up order: the product, its quantity, seats and years, its prices,
 * the license id and keycode it maps to, and its modules.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{
   public class GetOrdersByVendorCodeResponse_Item
   {
       public string ProductId { get; set; } 
       public int Quantity { get; set; } 
       public int Seats { get; set; } 
       public int Years { get; set; } 
       /// <summary>
       /// Item prices are float while module prices are decimal, so combining them needs an
       /// explicit cast.
       /// </summary>
       public float ListPrice { get; set; } 
       public float UnitPrice { get; set; } 
       public int LicenseId { get; set; } 
       public string Keycode { get; set; } 
       public IEnumerable<GetOrdersByVendorCodeResponse_Module> Modules { get; set; }
   }

}
