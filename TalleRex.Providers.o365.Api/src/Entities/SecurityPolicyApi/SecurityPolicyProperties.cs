using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.SecurityPolicyApi
{
	/// <summary>
	/// Security policy properties.
	/// </summary>
	/// <class name="SecurityPolicyProperties" />
	public class SecurityPolicyProperties
	{

        /// <summary>
        /// Gets or sets the recommendations.
        /// </summary>
        /// <value>The recommendations.</value>
        [JsonProperty("recommendations")]
		public Recommendations Recommendations { get; set; }
		/// <summary>
		/// Gets or sets the security contact configuration.
		/// </summary>
		/// <value>The security contact configuration.</value>
		[JsonProperty("securityContactConfiguration")]
		public SecurityContactConfiguration SecurityContactConfiguration { get; set; }
	}
}
