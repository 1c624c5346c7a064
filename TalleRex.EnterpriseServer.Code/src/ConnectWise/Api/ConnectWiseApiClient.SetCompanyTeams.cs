/*
 * Brings each company in a team report into line with the report: revenue year, status, market,
 * company types and team role members. Status, type, member, team role, department and market
 * lists are paged in once up front, and every company in the report reuses them. Each company is
 * then handled in its own try block. A failure is logged, marks the overall result false, and lets
 * the loop move on to the next company. Changes go out as single-field patch operations, type
 * association posts and deletes, and team entry deletes or calls to SetRoleMember.
 */
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Linq;
using System.Threading.Tasks;



namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        public async Task<bool> SetCompanyTeams(CompanyTeamsReport report)
        {
            // Stays true only if every report item finished without an exception reaching the
            // per-company catch below.
            bool result = true;
            // These six lookups run before the loop and sit outside any try. A failure here leaves
            // the method with an exception instead of a false result.
            var statuses = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetCompanyCompaniesStatusesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));

            var types = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetCompanyCompaniesTypesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));

            var members = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetSystemMembersAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));

            var teamRoles = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetCompanyTeamRolesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));

            var departments = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                 _connectwiseApi.GetSystemInfoDepartmentlocationsAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));

            var markets = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                _connectwiseApi.GetCompanyMarketDescriptionsAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));

            foreach (var item in report.Items)
            {
                try
                {
                    // The company's header line goes to the task log ahead of all later messages
                    // for that company.
                    _taskManager.Write($"==== Company '{item.Name}' ====");



                    // The company is looked up by exact Identifier in a conditions string, with no
                    // paging arguments. SingleOrDefault throws when more than one company matches,
                    // and a missing company throws below. Either way the outer catch skips the
                    // rest of this item.
                    var companies = await  _connectwiseApi.GetCompanyCompaniesAsync($"Identifier = \"{item.Identifier}\"", string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);

                    var company = companies.SingleOrDefault() ??
                        throw new InvalidOperationException($"Can't find company with the name '{item.Name}'");

                    // A revenue year failure is caught separately, so the status, market, type and
                    // team updates still run for this company.
                    try
                    {
                        // A year that is missing or outside 1900–9999 is replaced with the current
                        // UTC year. For example, 0 or 12000 would both become the current year.
                        if (company.RevenueYear is null || company.RevenueYear < 1900 || company.RevenueYear > 9999)
                        {
                            var year = DateTime.UtcNow.Year;
                            _taskManager.Write($"Company RevenueYear is missing or invalid ({company.RevenueYear}), setting to {year}");

                            var op = new PatchOperation { Op = "replace", Path = "revenueYear", Value = year };

                            await _connectwiseApi.PatchCompanyCompaniesByIdAsync(company.Id, _clientId, new[] { op });

                            // The in-memory copy is updated to match the patch, so it agrees with
                            // the server for the rest of this pass.
                            company.RevenueYear = year;
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Failed to set RevenueYear for company '{item.Name}'");
                    }


                    _taskManager.Write($"Company Status = {company.Status?.Name}");

                

                    // Names are compared exactly and case-sensitively, so a null current status
                    // always differs from a non-null report status.
                    if (company.Status?.Name != item.Status)
                    {
                        _taskManager.Write($"Changing Company Status from '{company.Status?.Name}' to '{item.Status}'");
                        var status = statuses.SingleOrDefault(s => s.Name == item.Status) ??
                            throw new InvalidOperationException($"Can't find status with the name '{item.Status}'");

                        // The patch path comes from the property name lowercased, which gives
                        // "status". Only the id and name of the matched status are sent.
                        var op = new PatchOperation
                        { 
                            Op = "replace", 
                            Path = nameof(Company.Status).ToLowerInvariant(), 
                            Value = new CompanyStatusReference
                            {
                                Id = status.Id,
                                Name = status.Name,
                            }
                        };

                        await _connectwiseApi.PatchCompanyCompaniesByIdAsync(company.Id, _clientId, new[] { op });
                    }

                    _taskManager.Write($"Company Market = {company.Market?.Name}");

                    if (company.Market?.Name != item.Market)
                    {
                        _taskManager.Write($"Changing Company Status from '{company.Market?.Name}' to '{item.Market}'");
                        // An unmatched market name is not an error here. The reference is left
                        // null and the patch sets the market to null.
                        var market = markets.SingleOrDefault(s => s.Name == item.Market);

                        var op = new PatchOperation
                        {
                            Op = "replace",
                            Path = nameof(Company.Market).ToLowerInvariant(),
                            Value = market == null ? null : new MarketDescriptionReference
                            {
                                Id = market.Id,
                                Name = market.Name,
                            }
                        };

                        await _connectwiseApi.PatchCompanyCompaniesByIdAsync(company.Id, _clientId, new[] { op });
                    }

                    _taskManager.Write($"Company Type = '{string.Join(", ", company.Types.Select(t => t.Name))}'");

                    // The report lists types as a comma-separated string. For example, "Client,
                    // Partner" becomes ["Client", "Partner"].
                    var reportTypeNames = item.CustomerType.Split(",").Select(t => t.Trim()).ToList();

                    // The types are rewritten when the counts differ or a report name is missing
                    // from the current types. For example, current [Client] against report
                    // [Client, Partner] differs by count and is changed.
                    if (company.Types.Count != reportTypeNames.Count ||
                        reportTypeNames.Exists(tn => company.Types.All(t => t.Name != tn)))
                    {
                        _taskManager.Write($"Changing Company Type from '{string.Join(", ", company.Types.Select(t => t.Name))}' to '{item.CustomerType}'");

                        var reportTypes = types.Where(t => reportTypeNames.Exists(n => n == t.Name)).ToList();

                        // Each report name must match a known type. Otherwise the company's types
                        // are left untouched and this item fails.
                        if (reportTypes.Count != reportTypeNames.Count)
                        {
                            throw new InvalidOperationException($"One of Types can't be found. Result list: '{string.Join(", ", reportTypes.Select(t => t.Name))}'");
                        }

                        // The existing associations are read before any adds. Deletes need the
                        // association ids, not the type ids on the company.
                        var companyTypeAssociations = await RequestHelper.GetAllPagesAsync((page, pageSize) =>
                            _connectwiseApi.GetCompanyCompaniesByParentIdTypeAssociationsAsync(company.Id, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId));


                        // A type is added when no current company type has its id.
                        var toAdd = reportTypes.Where(rt => company.Types.All(ct => ct.Id != rt.Id)).ToList();

                        foreach (var cc in toAdd)
                        {
                            _taskManager.Write($"Adding type '{cc.Name}'");
                            await _connectwiseApi.PostCompanyCompaniesByParentIdTypeAssociationsAsync(company.Id, _clientId,
                                new CompanyTypeAssociation2
                                {
                                    Type = new CompanyTypeReference
                                    {
                                        Id = cc.Id,
                                        Name = cc.Name,
                                    },
                                    Company = new CompanyReference
                                    {
                                        Id = company.Id,
                                        Identifier = company.Identifier,
                                        Name = company.Name,
                                    }
                                });
                        }

                        // Any association whose type id is not among the report types is deleted.
                        // This runs after the adds, so the company is never left with zero
                        // associations in between.
                        var toRemove = companyTypeAssociations.Where(ct => reportTypes.TrueForAll(rt => rt.Id != ct.Type?.Id)).ToList();

                        foreach (var cc in toRemove)
                        {
                            _taskManager.Write($"Removing type '{cc.Type?.Name}'");
                            await _connectwiseApi.DeleteCompanyCompaniesByParentIdTypeAssociationsByIdAsync(cc.Id, company.Id, _clientId);
                        }
                    }

                    // The current team entries are read once per company, and all roles below are
                    // compared against this snapshot.
                    var companyTeams = await _connectwiseApi.GetCompanyCompaniesByParentIdTeamsAsync(company.Id, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);

                    _taskManager.Write($"Company Team = '{string.Join(", ", companyTeams.Select(t => $"{t.TeamRole?.Name} - {t.Member?.Name}"))}'");

                    foreach (var teamMember in item.TeamMembers)
                    {
                        // Each entry's key names a team role, and its value is a comma-separated
                        // list of member identifiers.
                        var teamRole = teamRoles.SingleOrDefault(r => r.Name == teamMember.Key) ??
                             throw new InvalidOperationException($"Can't find Team Role with the name '{teamMember.Key}'");

                        // A null value is split as an empty string, which gives one empty name.
                        var reportMemberNames = (teamMember.Value ?? "").Split(",", StringSplitOptions.TrimEntries);

                        // The first member of a role takes no department, and each later member
                        // takes the next department in order. That caps the count at departments
                        // plus one. With 2 departments, at most 3 members are allowed.
                        if (reportMemberNames.Length > departments.Count + 1)
                        {
                            throw new InvalidOperationException($"Max amount of one Team Role members are {departments.Count + 1} (Departments count)");
                        }

                        // Identifiers are matched case-insensitively using the current culture.
                        var reportMembers = members.Where(m => reportMemberNames.Any(
                            rm => m.Identifier.Equals(rm, StringComparison.CurrentCultureIgnoreCase))).ToList(); 

                        // When the value is null or empty, the count check is skipped. No matching
                        // members is then acceptable, and the role is set with no member.
                        if (reportMembers.Count != reportMemberNames.Length && !String.IsNullOrEmpty(teamMember.Value))
                        {
                            throw new InvalidOperationException($"Can't find Member '{teamMember.Value}' by Identifier");
                        }

                        // Members with a null inactive flag are rejected as well as those flagged
                        // inactive.
                        var errorMembers = reportMembers.Where(reportMember => reportMember.InactiveFlag != false).ToList();

                        if (errorMembers.Any())
                        {
                            throw new InvalidOperationException($"Member '{errorMembers.First().Identifier}' isn't in Active state");
                        }

                        var companyTeam = companyTeams.Where(t => t.TeamRole?.Name == teamMember.Key).ToList();

                        // With at most one current entry and at most one report member,
                        // SetRoleMember receives both directly, either of which may be null.
                        if (companyTeam.Count <= 1 && reportMembers.Count <= 1)
                        {
                            await SetRoleMember(companyTeam.SingleOrDefault(), reportMembers.SingleOrDefault(), department: null, company, teamRole);
                        }
                        else
                        { 
                            // Otherwise every current entry for the role is deleted first, and the
                            // report members are added again from scratch.
                            foreach (var team in companyTeam)
                            {
                                _taskManager.Write($"There are 2 or more Members in Company or in Excel. Removing Team Role '{team.TeamRole?.Name}', Member '{team.Member?.Name}' properly add Member(s) '{teamMember.Value}'");
                                await _connectwiseApi.DeleteCompanyCompaniesByParentIdTeamsByIdAsync(team.Id, company.Id, _clientId);
                            }

                            for (var i = 0; i < reportMembers.Count; i++)
                            {
                                // This pairs members with departments by position. For 3 members,
                                // member 0 gets null, member 1 gets departments[0] and member 2
                                // gets departments[1]. The earlier checks keep the index within
                                // range.
                                var department = i == 0 ? null : departments[i - 1];
                                await SetRoleMember(companyRoleMember: null, reportMembers[i], department, company, teamRole);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged with the company name, and the loop continues with the
                    // next company.
                    _taskManager.WriteError(ex, $"Error in company '{item.Name}'");
                    result = false;
                }
            }
            // The result is false when any company failed, even though the others may have been
            // updated.
            return result;
        }
    }
}
