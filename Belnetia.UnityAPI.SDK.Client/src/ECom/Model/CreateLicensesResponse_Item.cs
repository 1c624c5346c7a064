/*
 * One item of the returned order: product, quantity, seats, years, list and unit price, and the
 * license id and keycode for that item, with its modules.
 */
using System;
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesResponse_Item
	{

        public System.String ProductId { get; set; }
        public System.Int32 Quantity { get; set; }
        public System.Int32 Seats { get; set; }
        public System.Int32 Years { get; set; }
        public System.Decimal ListPrice { get; set; }
        public System.Decimal UnitPrice { get; set; }
        public System.Int32 LicenseId { get; set; }
        public System.String Keycode { get; set; }
        public IEnumerable<CreateLicensesResponse_Module> Modules { get; set; }

    }
}
