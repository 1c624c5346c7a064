/*
 * Keycode of the license to fetch; it becomes the final path segment.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class GetLicenseByKeycodeRequest
	{

		[Required]
		public string Keycode { get; set; }

    }
}
