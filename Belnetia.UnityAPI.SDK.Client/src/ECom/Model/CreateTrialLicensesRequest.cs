/*
 * Body for the createTrial call. PartnerProductId, Seats, Country and ExternalAccountId carry
 * [Required]; the email, language and location codes and the Modules list have no such attribute
 * and can be left unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class CreateTrialLicensesRequest
	{

        public System.String CustomerEmail { get; set; }
        public System.String LanguageCode { get; set; }
        public System.String LocationCode { get; set; }
		[Required]
		public System.String PartnerProductId { get; set; }
		[Required]
		public System.Int32 Seats { get; set; }
		[Required]
		public System.String Country { get; set; }
		[Required]
		public System.String ExternalAccountId { get; set; }
        public IEnumerable<CreateTrialLicensesRequest_Module> Modules { get; set; }

    }
}
