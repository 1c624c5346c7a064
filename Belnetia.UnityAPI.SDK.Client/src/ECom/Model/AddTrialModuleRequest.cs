/*
 * Base request holding the modules to add as trials, inherited by both the keycode and the
 * license-id variants.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class AddTrialModuleRequest
	{

		[Required]
		public IEnumerable<AddTrialModuleRequest_Module> Modules { get; set; }

	}
}
