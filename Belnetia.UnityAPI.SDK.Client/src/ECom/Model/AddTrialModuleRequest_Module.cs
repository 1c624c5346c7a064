/*
 * One module entry of an add-trial request: the module code and seat count.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class AddTrialModuleRequest_Module
	{

		[Required]
		public string Code { get; set; }
		[Required]
		public int Seats { get; set; }

	}
}
