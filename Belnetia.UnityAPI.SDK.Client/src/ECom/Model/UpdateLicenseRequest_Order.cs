/*
 * Order data for a license update: an optional partner order code and date, language, location and
 * purchase order, plus a required item and required customers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{

   public class UpdateLicenseRequest_Order
   {
       public string PartnerOrderCode { get; set; } 
       public DateTime? PartnerOrderDate { get; set; } 
       public string LanguageCode { get; set; } 
       public string LocationCode { get; set; } 
       public string PurchaseOrder { get; set; } 
       [Required]
       public UpdateLicenseRequest_Item Item { get; set; } 
       /// <summary>
       /// Required only rejects a null sequence, so an empty customer list still passes validation.
       /// </summary>
       [Required]
       public IEnumerable<UpdateLicenseRequest_Customer> Customers { get; set; }

   }

}
