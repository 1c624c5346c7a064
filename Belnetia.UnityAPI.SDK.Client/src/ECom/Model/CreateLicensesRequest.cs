/*
 * Top-level body for creating licenses, wrapping one required order.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesRequest
	{

		[Required]
		public CreateLicensesRequest_Order Order { get; set; }

    }
}
