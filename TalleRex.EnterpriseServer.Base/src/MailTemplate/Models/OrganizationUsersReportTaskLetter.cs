namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class OrganizationUsersReportTaskLetter : StatementModel
{
    /// <summary>
    /// Gets or sets the name of the organization.
    /// </summary>
    /// <value>The name of the organization.</value>
    public string OrganizationName { get; set; }
}
