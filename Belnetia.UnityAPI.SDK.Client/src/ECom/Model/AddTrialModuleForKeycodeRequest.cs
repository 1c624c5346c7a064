/*
 * Add-trial-module request whose Keycode is also placed in the URL path.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class AddTrialModuleForKeycodeRequest : AddTrialModuleRequest
	{

		[Required]
		public string Keycode { get; set; }

    }
}
