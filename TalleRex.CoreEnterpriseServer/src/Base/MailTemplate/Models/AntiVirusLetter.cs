/*
 * Template model built from a user, a site and per-site scan results that each hold infected
 * files. The Statement attributes give the user the template name "user" and the site the name
 * "sites", and the ForeachStatement attributes loop results as "Result" and infected files as
 * "file".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using System.Collections.Generic;
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
	using TalleRex.Core.Common.Providers.Base.Web;

	public class AntiVirusLetter : StatementModel
    {
        [IgnoreStatementAttribute]
        public int UserId { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfoInternal User { get; set; }

        [Statement(PropertyName = "sites")]
        public SiteName Site { get; set; }

		[ForeachStatement(Variable = "Result")]
		public List<ScanResultItem> ScanResults { get; set; }

		/// <summary>
		/// Starts ScanResults as an empty list, so results can be added right after construction
		/// without a null check.
		/// </summary>
		public AntiVirusLetter()
        {
            ScanResults = new List<ScanResultItem>();
        }
	}

    public class SiteName
    {
        public string Name { get; set; }
    }

    public class ScanResultItem
    {
        public string SiteName { get; set; }

        [ForeachStatement(Variable = "file")]
        public List<ClamScanInfectedFile> InfectedFiles { get; set; }
    }
}
