/*
 * The order returned by a vendor code lookup: its code and optional date, currency, float totals,
 * item lines and customer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public  class GetOrdersByVendorCodeResponse_Order
   {
       public string VendorOrderCode { get; set; } 
       public DateTime? VendorOrderDate { get; set; } 
       public string CurrencyCode { get; set; } 
       /// <summary>
       /// The three amounts are separate settable values, and nothing here checks that subtotal
       /// plus tax equals the total.
       /// </summary>
       public float TotalAmount { get; set; } 
       public float SubTotalAmount { get; set; } 
       public float TaxTotal { get; set; } 
       public IEnumerable<GetOrdersByVendorCodeResponse_Item> Items { get; set; } 
       public GetOrdersByVendorCodeResponse_Customer Customer { get; set; }
   }

}
