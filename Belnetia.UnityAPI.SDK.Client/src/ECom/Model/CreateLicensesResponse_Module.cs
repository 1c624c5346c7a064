/*
 * Module line within a returned order item, holding product id, quantity, seats, years, and list
 * and unit prices as plain properties.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesResponse_Module
	{

        public System.String ProductId { get; set; }
        public System.Int32 Quantity { get; set; }
        public System.Int32 Seats { get; set; }
        public System.Int32 Years { get; set; }
        public System.Decimal ListPrice { get; set; }
        public System.Decimal UnitPrice { get; set; }

    }
}
