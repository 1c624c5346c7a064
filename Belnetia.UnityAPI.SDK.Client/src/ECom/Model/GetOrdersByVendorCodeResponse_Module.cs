/*
 * One module under a looked-up order item, with the same product, count and term fields as the
 * item but with prices held as decimal.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{
   public class GetOrdersByVendorCodeResponse_Module
   {
       public string ProductId { get; set; } 
       public int Quantity { get; set; } 
       public int Seats { get; set; } 
       public int Years { get; set; } 
       public decimal ListPrice { get; set; } 
       public decimal UnitPrice { get; set; }
   }

}
