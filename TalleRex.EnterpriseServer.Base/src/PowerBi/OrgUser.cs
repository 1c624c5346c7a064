using System;

namespace TalleRex.EnterpriseServer.Base.PowerBi;

/// <summary>
/// Organization user (Exchange account) exported for analytics: the columns that PowerBiDataProvider.GetOrgUsers selects.
/// </summary>
public class OrgUser
{
    public int Id { get; set; }
    public string AccountName { get; set; }
    public int CustomerId { get; set; }
    public string DisplayName { get; set; }
    public string PrimaryEmailAddress { get; set; }
    public string SamAccountName { get; set; }
    public DateTime CreatedDate { get; set; }
    public string UserPrincipalName { get; set; }
    public bool IsVIP { get; set; }
    public bool IsO365Account { get; set; }
}
