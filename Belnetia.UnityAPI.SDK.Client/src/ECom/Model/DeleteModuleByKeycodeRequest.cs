/*
 * Names a license by keycode and a module by code; both become path segments of the DELETE.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class DeleteModuleByKeycodeRequest
	{
		[Required]
		public string Keycode { get; set; }
		[Required]
		public string Modulecode { get; set; }

    }
}
