/*
 * Holds the list of installed applications reported by a device and answers presence questions
 * about it, each as a Yes or No string except the agent version. Every check scans Apps with
 * FirstOrDefault for a case-sensitive name substring and looks only at the Version of that first
 * match, so an empty or missing version counts as not installed. A null Apps list yields No, or No
 * info for the agent version.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSoftware
    {
        /// <summary>
        /// Apps starts empty, so the checks below run on an empty list and return No.
        /// </summary>
        public DeviceReportSoftware()
        {
            Apps = new List<DeviceReportSoftwareApp>();
        }

        [JsonProperty("Apps")]
        public List<DeviceReportSoftwareApp> Apps { get; set; }

        /// <summary>
        /// Each app's Name must be non-null here, because Contains is called on it directly. The
        /// same holds for every other check except GetAgentVersion.
        /// </summary>
        public string IsTssInstalled()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("TSScan") && (string.IsNullOrEmpty(string.Empty) || !it.Name.Contains(string.Empty)))?.Version))
                return "No";
            else
                return "Yes";
        }

        public string IsTspInstalled()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("TSPrint") && (string.IsNullOrEmpty(string.Empty) || !it.Name.Contains(string.Empty)))?.Version))
                return "No";
            else
                return "Yes";
        }

        public string IsLogAnaliticsInstalled()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("Microsoft Monitoring Agent") && (string.IsNullOrEmpty(string.Empty) || !it.Name.Contains(string.Empty)))?.Version))
                return "No";
            else
                return "Yes";
        }

        public string IsO365Installed()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("Microsoft Office 365") && (string.IsNullOrEmpty(string.Empty) || !it.Name.Contains(string.Empty)))?.Version))
                return "No";
            else
                return "Yes";
        }

        /// <summary>
        /// Takes the first app whose name contains Microsoft Office but not 365, then tests its
        /// version prefix. A version of 16.0.5 gives Yes, while 17.1 or an empty version gives No.
        /// </summary>
        public string IsOldOfficeInstalled()
        {
            var version = Apps?.FirstOrDefault(it => it.Name.Contains("Microsoft Office") && (string.IsNullOrEmpty("365") || !it.Name.Contains("365")))?.Version;
            if (string.IsNullOrEmpty(version))
                return "No";
            else
                if (version.StartsWith("16.") || version.StartsWith("15.") || version.StartsWith("14.") || version.StartsWith("12.") || version.StartsWith("11.") || version.StartsWith("10.") || version.StartsWith("9."))
                return "Yes";
            else
                return "No";
        }

        /// <summary>
        /// Matches either of two product names and skips null or empty names. It returns No info
        /// only when nothing matches; otherwise it returns the Version as stored, which may itself
        /// be null.
        /// </summary>
        public string GetAgentVersion()
        {
            var app = Apps?.FirstOrDefault(app => !string.IsNullOrEmpty(app.Name) && (app.Name.Contains("TalleRex Autopilot") || app.Name.Contains("Sytera Autopilot")));
            if (app == null)
                return "No info";
            else
                return app.Version;
        }

        public string IsPurviewInformationProtectionInstalled()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("Purview Information Protection"))?.Version))
                return "No";
            else
                return "Yes";
        }

        public string IsAdobeAcrobatInstalled()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("Adobe Acrobat"))?.Version))
                return "No";
            else
                return "Yes";
        }

        public string IsTeamsInstalled()
        {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("Teams"))?.Version))
                return "No";
            else
                return "Yes";
        }

        public string IsChromeInstalled() {
            if (string.IsNullOrEmpty(Apps?.FirstOrDefault(it => it.Name.Contains("Chrome"))?.Version))
                return "No";
            else
                return "Yes";
        }
    }
}
