using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.SecurityPolicyApi
{
	/// <summary>
	/// Recommendations.
	/// </summary>
	/// <class name="Recommendations" />
	public class Recommendations
	{
        /// <summary>
        /// Gets or sets the patch.
        /// </summary>
        /// <value>The patch.</value>
        [JsonProperty("patch")]
		public string Patch { get; set; }

		/// <summary>
		/// Gets or sets the baseline.
		/// </summary>
		/// <value>The baseline.</value>
		[JsonProperty("baseline")]
		public string Baseline { get; set; }
		/// <summary>
		/// Gets or sets the antimalware.
		/// </summary>
		/// <value>The antimalware.</value>
		[JsonProperty("antimalware")]
		public string Antimalware { get; set; }
		/// <summary>
		/// Gets or sets the disc encryption.
		/// </summary>
		/// <value>The disc encryption.</value>
		[JsonProperty("diskEncryption")]
		public string DiskEncryption { get; set; }
		/// <summary>
		/// Gets or sets the acls.
		/// </summary>
		/// <value>The acls.</value>
		[JsonProperty("acls")]
		public string Acls { get; set; }
		/// <summary>
		/// Gets or sets the NSGS.
		/// </summary>
		/// <value>The NSGS.</value>
		[JsonProperty("nsgs")]
		public string Nsgs { get; set; }
		/// <summary>
		/// Gets or sets the waf.
		/// </summary>
		/// <value>The waf.</value>
		[JsonProperty("waf")]
		public string Waf { get; set; }
		/// <summary>
		/// Gets or sets the SQL auditing.
		/// </summary>
		/// <value>The SQL auditing.</value>
		[JsonProperty("sqlAuditing")]
		public string SqlAuditing { get; set; }
		/// <summary>
		/// Gets or sets the SQL tde.
		/// </summary>
		/// <value>The SQL tde.</value>
		[JsonProperty("sqlTde")]
		public string SqlTde { get; set; }
		/// <summary>
		/// Gets or sets the NGFW.
		/// </summary>
		/// <value>The NGFW.</value>
		[JsonProperty("ngfw")]
		public string Ngfw { get; set; }
		/// <summary>
		/// Gets or sets the vulnerability assessment.
		/// </summary>
		/// <value>The vulnerability assessment.</value>
		[JsonProperty("vulnerabilityAssessment")]
		public string VulnerabilityAssessment { get; set; }
		/// <summary>
		/// Gets or sets the storage encryption.
		/// </summary>
		/// <value>The storage encryption.</value>
		[JsonProperty("storageEncryption")]
		public string StorageEncryption { get; set; }
		/// <summary>
		/// Gets or sets the jit network access.
		/// </summary>
		/// <value>The jit network access.</value>
		[JsonProperty("jitNetworkAccess")]
		public string JitNetworkAccess { get; set; }
		/// <summary>
		/// Gets or sets the application whitelisting.
		/// </summary>
		/// <value>The application whitelisting.</value>
		[JsonProperty("appWhitelisting")]
		public string AppWhitelisting { get; set; }
	}
}
