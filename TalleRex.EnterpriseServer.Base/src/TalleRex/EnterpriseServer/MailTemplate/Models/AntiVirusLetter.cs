/*
 * Letter model for scan results. ScanResults declares the foreach variable "Result", and each
 * ScanResultItem declares "file" over its infected files, giving a two-level list; Site carries
 * the "sites" PropertyName.
 */
using System.Collections.Generic;
using TalleRex.Providers.Web;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AntiVirusLetter : StatementModel
    {
        [IgnoreStatementAttribute]
        public int UserId { get; set; }

        [StatementAttribute(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [StatementAttribute(PropertyName = "sites")]
        public SiteName Site { get; set; }

        [ForeachStatementAttribute(Variable = "Result")]
        public List<ScanResultItem> ScanResults { get; set; }

        /// <summary>
        /// Only ScanResults is created here; each ScanResultItem's InfectedFiles stays null until
        /// it is set.
        /// </summary>
        public AntiVirusLetter()
        {
            this.ScanResults = new List<ScanResultItem>();
        }
    }

    public class SiteName
    {
        public string Name { get; set; }
    }

    public class ScanResultItem
    {
        public string SiteName { get; set; }

        [ForeachStatementAttribute(Variable = "file")]
        public List<ClamScanInfectedFile> InfectedFiles { get; set; }
    }
}
