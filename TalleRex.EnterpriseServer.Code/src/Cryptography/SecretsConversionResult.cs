/*
 * Gathers per-category counts from a run that converts stored values, and formats them into one
 * summary sentence. The settable counters and the Errors list are filled independently of each
 * other, and the computed properties and ToString only read them.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Cryptography
{
    /// <summary>
    /// Outcome of converting already saved data to encrypted form.
    /// </summary>
    public class SecretsConversionResult
    {
        public bool EncryptionOff { get; set; }
        public int UserSettings { get; set; }
        public int SystemSettings { get; set; }
        public int ServiceProperties { get; set; }
        public int AgentModels { get; set; }
        public int WebDavPortalTokens { get; set; }
        public int ScheduleParameters { get; set; }
        public int DiagnosticBundlePincodes { get; set; }
        public int OneTimeValues { get; set; }
        public int Invitations { get; set; }
        public int Failed { get; set; }
        /// <summary>
        /// Get-only and created with the object, so it is never null. Entries are added through the
        /// list itself, and its length is not tied to Failed.
        /// </summary>
        public List<string> Errors { get; } = new List<string>();

        public int Total
        {
            get
            {
                // Invitations, OneTimeValues and Failed are left out. For example, UserSettings 2
                // plus SystemSettings 3 gives a Total of 5, whatever the other three hold.
                return UserSettings + SystemSettings + ServiceProperties + this.AgentModels + WebDavPortalTokens +
                       ScheduleParameters + DiagnosticBundlePincodes;
            }
        }

        public bool ChangedAnything
        {
            // Failed is not counted, so a run in which only failures happened reports no change.
            get { return Total + Invitations + OneTimeValues > 0; }
        }

        public override string ToString()
        {
            // With EncryptionOff set, the per-category counts are dropped, but the invitation and
            // one-time counts are still appended.
            return (EncryptionOff
                       ? "SQL encryption is off, no secret needed encrypting."
                       : $"Encrypted {Total} stored secret(s): user settings {UserSettings}, system settings {SystemSettings}, " +
                         $"service settings {ServiceProperties}, AI models {this.AgentModels}, WebDAV Portal tokens {WebDavPortalTokens}, " +
                         $"schedule parameters {ScheduleParameters}, diagnostic bundle pincodes {DiagnosticBundlePincodes}.") +
                   $" Invitation codes converted: {Invitations}. One-time values hashed or removed: {OneTimeValues}." +
                   (Failed > 0
                       ? $" {Failed} value(s) or step(s) could not be converted and were left as they are: {string.Join("; ", Errors)}"
                       : "");
        }
    }
}
