/*
 * One child license: id, keycode, total, current and deactivated device counts, a nullable
 * effective date, company name, a trial flag and its modules.
 */
using System;
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class GetChildLicensesResponse_Item
	{

        public System.Int32 LicenseId { get; set; }
        public System.String Keycode { get; set; }
        public System.Int32 TotalDevices { get; set; }
        public System.Int32 Devices { get; set; }
        public System.Int32 DeactivatedDevices { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public System.String CompanyName { get; set; }
        public System.Boolean IsTrial { get; set; }
        public IEnumerable<GetChildLicensesResponse_Module> Modules { get; set; }

    }
}
