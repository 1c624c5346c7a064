/*
 * Order sent when creating licenses: the partner order fields and the locale codes are optional,
 * while Items and Customers carry [Required].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesRequest_Order
	{

		public string PartnerOrderCode { get; set; }
		/// <summary>
		/// Nullable, so the partner order date can be left out.
		/// </summary>
		public DateTime? PartnerOrderDate { get; set; }
		public string LanguageCode { get; set; }
		public string LocationCode { get; set; }
		public string PurchaseOrder { get; set; }
		[Required]
		public IEnumerable<CreateLicensesRequest_Item> Items { get; set; }
		[Required]
		public IEnumerable<CreateLicensesRequest_Customer> Customers { get; set; }

	}
}
