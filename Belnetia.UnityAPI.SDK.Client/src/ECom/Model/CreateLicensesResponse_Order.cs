/*
 * Order returned by create-licenses: vendor order code and date, currency, total, subtotal and tax
 * amounts, its items and a single customer.
 */
using System;
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesResponse_Order
	{

        public System.String VendorOrderCode { get; set; }
        /// <summary>
        /// Nullable, so a missing order date stays null.
        /// </summary>
        public DateTime? VendorOrderDate { get; set; }
        public System.String CurrencyCode { get; set; }
        public System.Decimal TotalAmount { get; set; }
        public System.Decimal SubTotalAmount { get; set; }
        public System.Decimal TaxTotal { get; set; }
        public IEnumerable<CreateLicensesResponse_Item> Items { get; set; }
        public CreateLicensesResponse_Customer Customer { get; set; }

    }
}
