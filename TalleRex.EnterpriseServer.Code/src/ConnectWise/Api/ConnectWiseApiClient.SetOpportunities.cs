/*
 * Creates a ConnectWise sales opportunity for each report row, first matching the row's company
 * identifier, primary sales rep and stage name against ConnectWise data. Each row is handled on
 * its own: a failed lookup or check throws, the catch logs it through the task manager and clears
 * the overall result, and the loop moves on to the next row. Billing, shipping, contact, site and
 * territory values come from the matched company, while location and business unit come from the
 * sales rep's defaults. The method returns true only if no row threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public partial class ConnectWiseApiClient
{
    /// <summary>
    /// Add Opportunities
    /// </summary>
    public async Task<bool> SetOpportunities(List<OpportunitiesReport> report)
    {
        // Starts true and is cleared only in the catch, so one failed row makes the whole call
        // return false while later rows are still attempted.
        var result = true;

        foreach (var item in report)
        {
            try
            {
                _taskManager.Write($"==== Company Identifier '{item.Company}' ====");

                // The filter is a conditions string that matches Identifier exactly; if several
                // companies match, the first one returned is used.
                var companies = await _connectwiseApi.GetCompanyCompaniesAsync($"Identifier = \"{item.Company}\"", clientId: _clientId);

                Company company;
                if (companies != null && companies.Count > 0)
                {
                    //get company
                    company = companies.First();
                }
                else
                {
                    throw new NoCompanyException();
                }

                // Members are fetched across all pages for every row, so the sales rep lookup
                // searches the full member list rather than a single page.
                var members = await RequestHelper.GetAllPagesAsync<Member>(async (page, pageSize) => 
                    await _connectwiseApi.GetSystemMembersAsync(pageSize: pageSize, page: page, clientId: _clientId));

                //get Sales Rep
                var salesRep = members.FirstOrDefault(x => 
                    string.Equals(x.Identifier, item.PrimarySalesRep, StringComparison.OrdinalIgnoreCase));

                //get stage
                var stage = (await _connectwiseApi.GetSalesStagesAsync(clientId: _clientId))
                    .FirstOrDefault(x => string.Equals(x.Name, item.Stage, StringComparison.OrdinalIgnoreCase));

                // The stage is checked before the sales rep, so a row with both a bad stage and a
                // bad rep reports only the stage.
                if (stage == null)
                {
                    throw new NoStagesException(item.Stage);
                }

                if (salesRep == null)
                {
                    // The known member identifiers go into the exception, so the log shows which
                    // values would have matched.
                    var members_ = members.Select(m => m.Identifier).ToList();
                    throw new NoSalesRepException(item.PrimarySalesRep, members_);
                }

                // A null InactiveFlag also fails this test, so only members explicitly flagged
                // false are accepted.
                if (salesRep.InactiveFlag != false)
                {
                    throw new InvalidOperationException($"Member '{salesRep.Identifier}' isn't in Active state");
                }

                if (salesRep.DefaultDepartment == null)
                {
                    throw new NoDepartmentException($"Member '{salesRep.Identifier}' doesn't have DefaultDepartment");
                }

                if (salesRep.DefaultLocation == null)
                {
                    throw new NoLocationException($"Member '{salesRep.Identifier}' doesn't have DefaultLocation");
                }

                // Ship-to fields reuse the company's bill-to company, billing contact and billing
                // site. Type and Probability stay null when the report leaves them blank or
                // whitespace.
                var opportunity = new Opportunity()
                {
                    BillToCompany = company.BillToCompany,
                    BillToSite = company.BillingSite,
                    BillToContact = company.BillingContact,
                    BillingTerms = company.BillingTerms,
                    ExpectedCloseDate = item.CloseDate,
                    Company = new CompanyReference()
                    {
                        Id = company.Id,
                        Name = company.Name
                    },
                    CompanyLocationId = company.Territory.Id,
                    Contact = new ContactReference()
                    {
                        Id = company.DefaultContact.Id,
                        Name = company.DefaultContact.Name
                    },
                    LocationId = salesRep.DefaultLocation.Id,
                    Name = item.Name,
                    Notes = item.Notes,
                    PrimarySalesRep = new MemberReference()
                    {
                        Id = salesRep.Id,
                        Identifier = salesRep.Identifier
                    },
                    Site = new SiteReference()
                    {
                        Name = company.Site.Name,
                        AdditionalProperties = company.Site.AdditionalProperties
                    },
                    Source = item.Source,
                    Status = new OpportunityStatusReference { Name = item.Status },
                    Stage = new OpportunityStageReference()
                    {
                        Id = stage.Id,
                        Name = stage.Name
                    },
                    ShipToCompany = company.BillToCompany,
                    ShipToContact = company.BillingContact,
                    ShipToSite = company.BillingSite,
                    BusinessUnitId = salesRep.DefaultDepartment.Id,
                    Type = string.IsNullOrWhiteSpace(item.Type) ? null : (new OpportunityTypeReference { Name = item.Type }),
                    Probability = string.IsNullOrWhiteSpace(item.Probability) ? null : (new OpportunityProbabilityReference { Name = item.Probability })
                };
                _taskManager.Write("Sales Opportunity was created.");

                // The response's Id is logged next. If this call fails, the same catch handles it
                // as it does the lookup errors.
                var sales = await _connectwiseApi.PostSalesOpportunitiesAsync(clientId: _clientId, attribute: opportunity);
                
                _taskManager.Write($"Sales Opportunity was added. Service Nore Id: {sales.Id}");
            }
            catch (Exception e)
            {
                result = false;
                _taskManager.WriteError(e);
                continue;
            }
        }

        return result;
    }
}
