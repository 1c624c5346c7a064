/*
 * Request that carries the vendor order code used to look up an order.
 */
using System.ComponentModel.DataAnnotations;


namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{
   public  class GetOrdersByVendorCodeRequest 
   {
       /// <summary>
       /// Required fails validation for a null, empty or whitespace code.
       /// </summary>
       [Required]
       public string VendorOrderCode { get; set; }

   }

}
