/*
 * Shapes a company team report as a list of company rows, each with contact, status and invoice
 * fields plus a string-to-string team member map, alongside a list of team role names.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;

public class CompanyTeamsItem
{
    public int Id { get; set; }
    public string? Identifier { get; set; }
    public string? Name { get; set; }
    public string? Status { get; set; }
    public DateTimeOffset? LastInvoice { get; set; }
    public string? PrimaryName { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? CustomerType { get; set; }
    public string? Market { get; set; }
    /// <summary>
    /// Starts as an empty dictionary, so entries can be added without a null check.
    /// </summary>
    public Dictionary<string, string> TeamMembers { get; set; } = new();
}

public class CompanyTeamsReport
{
    public List<CompanyTeamsItem> Items { get; set; } = new();
    public List<string> TeamRoles { get; set; } = new();
}
