using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

// Client calls ConnectWiseController makes that no other part declares.
public partial class ConnectWiseApiClient
{
    // The same call as CreateSalesOpportunityFromTicket, under the name ConnectWiseController.DiagnosisRefreshAndSchedules uses.
    public Task<int> AddTicketOpportunity(ConnectWiseApiAddOpportunityModel opportunity)
        => CreateSalesOpportunityFromTicket(opportunity);

    /// <summary>
    /// The company team report: every active company (one row each) with its team members grouped by
    /// team role, and the role names as the report's columns. Reads at most 1000 companies and 1000
    /// team entries per company.
    /// </summary>
    public async Task<CompanyTeamsReport> GetCompanyTeams()
    {
        var roles = await _connectwiseApi.GetCompanyTeamRolesAsync(orderBy: "name asc", pageSize: 1000, clientId: _clientId);
        var companies = await _connectwiseApi.GetCompanyCompaniesAsync(conditions: "deletedFlag=false", orderBy: "name asc", pageSize: 1000, clientId: _clientId);

        var report = new CompanyTeamsReport
        {
            TeamRoles = (roles ?? new List<TeamRole>()).Select(r => r.Name).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList(),
        };

        foreach (var company in companies ?? new List<Company>())
        {
            var teams = await _connectwiseApi.GetCompanyCompaniesByParentIdTeamsAsync(company.Id, pageSize: 1000, clientId: _clientId);
            var item = new CompanyTeamsItem
            {
                Id = company.Id,
                Identifier = company.Identifier,
                Name = company.Name,
                Status = company.Status?.Name,
                PrimaryName = company.DefaultContact?.Name,
                Phone = company.PhoneNumber,
                CustomerType = company.Types == null ? null : string.Join(", ", company.Types.Select(t => t.Name)),
                Market = company.Market?.Name,
            };
            // One column per role: the role's member names, comma separated, in the order read.
            foreach (var byRole in (teams ?? new List<CompanyTeam>())
                         .Where(t => t.TeamRole?.Name != null && t.Member?.Name != null)
                         .GroupBy(t => t.TeamRole.Name))
            {
                item.TeamMembers[byRole.Key] = string.Join(", ", byRole.Select(t => t.Member.Name).Distinct());
            }
            report.Items.Add(item);
        }
        return report;
    }
}
