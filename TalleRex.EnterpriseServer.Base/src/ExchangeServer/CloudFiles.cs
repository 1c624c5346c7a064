/*
 * Report container for one organization: a list of report items and a list of file-system audit
 * rules, with the organization's name, a recipient address and a notification switch. The
 * constructor creates both collections and their setters are private, so Items and
 * MissingAuditRules are never null and callers add to them rather than replace them.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    public class CloudFilesReport
    {
        #region Constructors

        public CloudFilesReport()
        {
            Items = new List<CloudFilesReportItem>();
            MissingAuditRules = new List<MissingAuditRuleReportItem>();
        }

        #endregion

        #region Public Properties

        public int OrganizationId { get; set; }

        public ICollection<CloudFilesReportItem> Items { get; private set; }

        public ICollection<MissingAuditRuleReportItem> MissingAuditRules { get; private set; }

        public string OrganizationName { get; set; }

        public string MailTo { get; set; }

        public bool EnableCustomerNotification { get; set; }

        #endregion
    }
    
    /// <summary>
    /// Describes one audit rule by path and SID plus four System.Security.AccessControl enum
    /// values. Each enum property holds its zero value until it is assigned.
    /// </summary>
    public class MissingAuditRuleReportItem
    {
        public string Path { get; set; }
        public string Sid { get; set; }
        public global::System.Security.AccessControl.FileSystemRights FileSystemRight { get; set; }
        public global::System.Security.AccessControl.InheritanceFlags InheritanceFlag { get; set; }
        public global::System.Security.AccessControl.PropagationFlags PropagationFlags { get; set; }
        public global::System.Security.AccessControl.AuditFlags AuditFlag { get; set; }
    }
}
