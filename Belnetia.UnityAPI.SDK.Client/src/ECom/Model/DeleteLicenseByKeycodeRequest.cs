/*
 * Identifies the license to delete by keycode, which forms the URL path.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class DeleteLicenseByKeycodeRequest
	{
		[Required]
		public string Keycode { get; set; }

    }
}
