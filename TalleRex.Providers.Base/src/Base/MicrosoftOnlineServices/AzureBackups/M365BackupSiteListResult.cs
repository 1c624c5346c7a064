/*
 * Holds a site list together with a log. Success depends only on ErrorMessage being null or empty,
 * not on whether any sites were returned.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.Common;

// Site list result.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    public class M365BackupSiteListResult
    {
        /// <summary>
        /// Starts as an empty list rather than null, so Sites can be enumerated without a null
        /// check.
        /// </summary>
        public List<M365BackupSite> Sites { get; set; } = new List<M365BackupSite>();
        public ExternalLog Log { get; set; } = new ExternalLog();
        public string ErrorMessage { get; set; }

        public bool Succeeded
        {
            get { return string.IsNullOrEmpty(ErrorMessage); }
        }
    }
}
