/*
 * Holds the setting for each of fourteen security recommendations, such as patching, encryption,
 * network rules and application whitelisting.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.SecurityCenter
{
    public class Recommendations
    {
        /// <summary>
        /// Every setting is a free string; this class puts no limit on the values it holds.
        /// </summary>
        public string Patch { get; set; }
        
        public string Baseline { get; set; }
        
        public string Antimalware { get; set; }
        
        public string DiskEncryption { get; set; }
        
        public string Acls { get; set; }
        
        public string Nsgs { get; set; }
        
        public string Waf { get; set; }
        
        public string SqlAuditing { get; set; }
        
        public string SqlTde { get; set; }
        
        public string Ngfw { get; set; }
        
        public string VulnerabilityAssessment { get; set; }
        
        public string StorageEncryption { get; set; }
        
        public string JitNetworkAccess { get; set; }
        
        public string AppWhitelisting { get; set; }


    }
}
