using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.SecurityPolicyApi
{
	/// <summary>
	/// Security policy.
	/// </summary>
	/// <class name="SecurityPolicy" />
	public class SecurityPolicy
	{
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty("id")]
		public string Id { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the properties.
		/// </summary>
		/// <value>The properties.</value>
		[JsonProperty("properties")]
		public SecurityPolicyProperties Properties { get; set; }
	}
}
