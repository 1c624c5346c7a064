using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalleRex.Providers.o365.Api.Entities.SecurityPolicyApi
{
	/// <summary>
	/// Security contact configuration.
	/// </summary>
	/// <class name="SecurityContactConfiguration" />
	public class SecurityContactConfiguration
	{
        /// <summary>
        /// Gets or sets the security contact emails.
        /// </summary>
        /// <value>The security contact emails.</value>
        [JsonProperty("securityContactEmails")]
		public List<string> SecurityContactEmails { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance are notifications on.
		/// </summary>
		/// <value><c>true</c> if this instance are notifications on; otherwise, <c>false</c>.</value>
		[JsonProperty("areNotificationsOn")]
		public bool AreNotificationsOn { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is send to admin on.
		/// </summary>
		/// <value><c>true</c> if this instance is send to admin on; otherwise, <c>false</c>.</value>
		[JsonProperty("sendToAdminOn")]
		public bool SendToAdminOn { get; set; }
	}
}
