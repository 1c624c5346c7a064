using TalleRex.Providers.Base.HostedSolution;
using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// One expiring secret or certificate. AppDisplayName names the app, while DisplayName names
    /// the credential itself.
    /// </summary>
    public class ApplicationExpiration
    {
        public string ApplicationId { get; set; }
        /// <summary>
        /// The display name of the application (service principal).
        /// </summary>
        public string AppDisplayName { get; set; }
        /// <summary>
        /// The display name of the resource (secret or certificate) whose expiry is reported.
        /// </summary>
        public string DisplayName { get; set; }
        public ApplicationResourceType ResourceType { get; set; }
        public ApplicationExpirationType ExpirationType { get; set; }
        /// <summary>
        /// Null when no expiry date is known.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        public Organization Organization { get; set; }
        /// <summary>
        /// ConnectWise company id of the organization.
        /// </summary>
        public string ConnectWiseCompanyId { get; set; }
    }
}
