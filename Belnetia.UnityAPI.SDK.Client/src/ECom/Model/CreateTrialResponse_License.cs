/*
 * License returned by createTrial: id, keycode, external account, seats and seats used, StorageGb,
 * nullable start and expiration dates, and its modules.
 */
using System;
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateTrialResponse_License
	{

        public System.Int32 LicenseId { get; set; }
        public System.String Keycode { get; set; }
        public System.String ExternalAccountId { get; set; }
        public System.Int32 Seats { get; set; }
        public System.Int32 SeatsUsed { get; set; }
        public System.Decimal StorageGb { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public IEnumerable<CreateTrialResponse_Module> Modules { get; set; }

    }
}
