/*
 * Letter model where User carries the "user" PropertyName and Items declares the foreach variable
 * "Item"; OrganizationName has no attribute.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class OrganizationCloudFilesCheckupReportLetter : StatementModel
    {
        [StatementAttribute(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        [ForeachStatementAttribute(Variable = "Item")]
        public IEnumerable<OrganizationCloudFilesCheckupReportItem> Items { get; set; }
    }
}
