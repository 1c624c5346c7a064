/*
 * Response listing the child licenses of a keycode, one item per license.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class GetChildLicensesByKeycodeResponse : UnityAPIResponse
	{
		public IEnumerable<GetChildLicensesResponse_Item> ChildLicenses { get; set; }
	}
}
