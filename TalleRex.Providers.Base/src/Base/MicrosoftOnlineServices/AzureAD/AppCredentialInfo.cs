using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// A password or key credential on an application registration, reduced to
    /// display name, type, validity window and lifetime in days.
    /// </summary>
    public class AppCredentialInfo
    {
        /// <summary>
        /// Type tells a password credential apart from a key credential.
        /// </summary>
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        /// <summary>
        /// The validity window in whole days (end minus start), null when either
        /// bound is missing.
        /// </summary>
        public int? LifetimeDays { get; set; }
    }
}
