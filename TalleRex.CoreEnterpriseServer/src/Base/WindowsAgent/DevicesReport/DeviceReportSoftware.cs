/*
 * Holds the list of installed applications reported for a device and answers product questions
 * about it. Each presence check scans Apps in order with FirstOrDefault and takes the first app
 * whose Name contains a product substring. The answer is "Yes" only when that first match has a
 * non-empty Version; no match, or an empty version, gives "No". The substring test is
 * case-sensitive and judges only the first hit, so list order decides which entry counts. Each
 * check reads every scanned app's Name, so a null Name met before a match throws.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSoftware
    {
        /// <summary>
        /// Apps starts empty, so on a fresh instance every check returns "No" and GetAgentVersion
        /// returns "No info".
        /// </summary>
        public DeviceReportSoftware()
        {
            this.Apps = new List<DeviceReportSoftwareApp>();
        }

        [JsonProperty("Apps")]
        public List<DeviceReportSoftwareApp> Apps { get; set; }
       
        public string IsTssInstalled()
        {
            // An empty exclude pattern switches the exclusion test off, so any name containing
            // "TSScan" qualifies.
            var excludePatterns = "";
            // The ?. gives null when no app matches, and IsNullOrEmpty turns that into "No".
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("TSScan") && (string.IsNullOrEmpty(excludePatterns) || !it.Name.Contains(excludePatterns)))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
        public string IsTspInstalled()
        {
            var excludePatterns = "";
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("TSPrint") && (string.IsNullOrEmpty(excludePatterns) || !it.Name.Contains(excludePatterns)))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
        public string IsLogAnaliticsInstalled()
        {
            var excludePatterns = "";
            if(string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("Microsoft Monitoring Agent") && (string.IsNullOrEmpty(excludePatterns) || !it.Name.Contains(excludePatterns)))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
        public string IsO365Installed()
        {
            var excludePatterns = "";
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("Microsoft Office 365") && (string.IsNullOrEmpty(excludePatterns) || !it.Name.Contains(excludePatterns)))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
        /// <summary>
        /// Takes the first "Microsoft Office" app whose name lacks "365" and answers "Yes" only for
        /// a version starting 16., 15., 14., 12., 11., 10. or 9. For example, "15.0.1" gives "Yes",
        /// while "13.0" or an empty version gives "No".
        /// </summary>
        public string IsOldOfficeInstalled()
        {
            // Non-empty, so names containing "365" are skipped here; IsO365Installed checks those.
            var excludePatterns = "365";
            var oldOfficeVersion = this.Apps.FirstOrDefault(it => it.Name.Contains("Microsoft Office") && (string.IsNullOrEmpty(excludePatterns) || !it.Name.Contains(excludePatterns)))?.Version;
            if (string.IsNullOrEmpty(oldOfficeVersion))
            {
                return "No";
            }
            else if (oldOfficeVersion.StartsWith("16.") || oldOfficeVersion.StartsWith("15.") || oldOfficeVersion.StartsWith("14.") || oldOfficeVersion.StartsWith("12.") || oldOfficeVersion.StartsWith("11.") || oldOfficeVersion.StartsWith("10.") || oldOfficeVersion.StartsWith("9."))
            {
                return "Yes";
            }
            else
            {
                return "No";
            }
        }
        /// <summary>
        /// Needs an exact, case-sensitive name match, unlike the substring checks. It returns "No
        /// info" when no such app exists, but otherwise returns the found app's Version as it is,
        /// which may be null or empty.
        /// </summary>
        public string GetAgentVersion()
        {
            var agentPackage = this.Apps.FirstOrDefault(app => app.Name == "TalleRex Autopilot");
            return agentPackage == null ? "No info" : agentPackage.Version;
        }

        public string IsAzureInformationProtectionInstalled()
        {
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("Azure Information Protection"))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
        
        public string IsAdobeAcrobatInstalled()
        {
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("Adobe Acrobat"))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }

        public string IsTeamsInstalled()
        {
            // Any name containing "Teams" counts, so the first such entry decides the answer.
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("Teams"))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
        
        public string IsChromeInstalled()
        {
            if (string.IsNullOrEmpty(this.Apps.FirstOrDefault(it => it.Name.Contains("Chrome"))?.Version))
            {
                return "No";
            }
            else
            {
                return "Yes";
            }
        }
    }
}
