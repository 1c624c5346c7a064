/*
 * The order returned after a license update: vendor code, optional date, currency, decimal totals,
 * item lines and customer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public class UpdateLicenseResponse_Order
   {
       public string VendorOrderCode { get; set; } 
       public DateTime? VendorOrderDate { get; set; } 
       public string CurrencyCode { get; set; } 
       /// <summary>
       /// These totals are decimal while the lookup order's totals are float, so mapping one to the
       /// other needs casts.
       /// </summary>
       public decimal TotalAmount { get; set; } 
       public decimal SubTotalAmount { get; set; } 
       public decimal TaxTotal { get; set; } 
       public IEnumerable<UpdateLicenseResponse_Item> Items { get; set; } 
       public UpdateLicenseResponse_Customer Customer { get; set; }
   }

}
