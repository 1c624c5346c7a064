/*
 * Integer id of the license to fetch, written into the URL path.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class GetLicenseByLicenseIdRequest
	{
		[Required]
		public Int32 LicenseId { get; set; }

    }
}
