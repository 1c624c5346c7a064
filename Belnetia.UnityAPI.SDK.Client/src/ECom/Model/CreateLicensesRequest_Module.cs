/*
 * Module entry for a create-licenses request: seat count and module code.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateLicensesRequest_Module
	{

		[Required]
		public int Seats { get; set; }
		[Required]
		public string Code { get; set; }

	}
}
