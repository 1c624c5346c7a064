/*
 * Creates ConnectWise sales opportunities through the generated proxy `_connectwiseApi`, either
 * from an existing ticket or directly for a company, and looks up a time charge code id by name.
 * Both creation paths fetch the full company record and its teams, choose a sales rep from those
 * teams, and throw a specific exception when a required piece is absent. They then post an
 * Opportunity that copies the company's billing company, site and contact into both the bill-to
 * and ship-to fields, and return the id of the new opportunity. Every proxy call passes the shared
 * `_clientId`.
 */
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using ConnectWiseProxy.GeneratedProxy;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public partial class ConnectWiseApiClient
{
    public async Task<int> CreateSalesOpportunityFromTicket(ConnectWiseApiAddOpportunityModel opportunity)
    {
        // The null-conditional check below treats a missing ticket and a ticket without a company
        // id alike, throwing before any API call is made.
        var ticket = GetTicketInternal(opportunity.TicketId);

        if (ticket?.Company?.Id == null)
        {
            throw new InvalidOperationException($"Can't create Sales Opportunity because Ticket {opportunity.TicketId} doesn't have Company.");
        }

        var company = await _connectwiseApi.GetCompanyCompaniesByIdAsync(ticket.Company.Id.Value,
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
            null, null, null, _clientId);
        var teams = await _connectwiseApi.GetCompanyCompaniesByParentIdTeamsAsync(
            ticket.Company.Id.Value, 
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
            null, null, null, _clientId);
        // The first team with SalesFlag true wins, and a null SalesFlag counts as false. Otherwise
        // the first team whose role name is exactly "Account Mgr" is used, matched
        // case-sensitively, unlike the case-insensitive "Sales Rep" match in
        // CreateSalesOpportunityForCompany. For example, with teams [Account Mgr, flagged], the
        // flagged team is chosen.
        var salesRepTeam = teams.FirstOrDefault(t => t.SalesFlag ?? false) ?? teams.FirstOrDefault(t => t.TeamRole?.Name == "Account Mgr");

        if (salesRepTeam == null)
        {
            throw new NoSalesRepException(ticket.Company.Identifier);
        }

        // Department and Location must be present because their ids are read for BusinessUnitId
        // and LocationId in the post below.
        if (salesRepTeam.Department == null)
        {
            throw new NoDepartmentException($"CompanyTeam '{salesRepTeam.Id}' doesn't have Department");
        }

        if (salesRepTeam.Location == null)
        {
            throw new NoLocationException($"CompanyTeam '{salesRepTeam.Id}' doesn't have Location");
        }

        // ExpectedCloseDate is set to the current UTC time. Status and Stage are sent by name
        // only. A blank or whitespace Type is sent as null, and any other Type is trimmed, so "
        // Service " becomes "Service".
        var newOpportunity = await _connectwiseApi.PostSalesOpportunitiesAsync(_clientId, new Opportunity()
        {
            BillToCompany = company.BillToCompany,
            BillToSite = company.BillingSite,
            BillToContact = company.BillingContact,
            BillingTerms = company.BillingTerms,
            ExpectedCloseDate = DateTimeOffset.UtcNow,
            Company = ticket.Company,
            CompanyLocationId = ticket.Location?.Id,
            Contact = ticket.Contact,
            Currency = ticket.Currency,
            LocationId = salesRepTeam.Location.Id,
            Name = ticket.Summary,
            Notes = opportunity.Text,
            PrimarySalesRep = salesRepTeam.Member,
            Site = ticket.Site,
            Source = ticket.Source?.Name,
            Status = new OpportunityStatusReference()
            {
                Name = opportunity.Status
            },
            Stage = new OpportunityStageReference()
            {
                Name = opportunity.Stage
            },
            Type = string.IsNullOrWhiteSpace(opportunity.Type) ? null : new OpportunityTypeReference()
            {
                Name = opportunity.Type.Trim()
            },
            ShipToCompany = company.BillToCompany,
            ShipToContact = company.BillingContact,
            ShipToSite = company.BillingSite,
            BusinessUnitId = salesRepTeam.Department.Id
        });

        return newOpportunity.Id;
    }

    /// <returns>Opportunityy ID</returns>
    public async Task<int> CreateSalesOpportunityForCompany(string companyId, CreateOpportunityOptions createOpportunityOptions)
    {
        // The looked-up company's Id drives the API reads, while the posted Company reference uses
        // the caller's companyId string as its Identifier.
        var company = GetCompany(companyId);

        if (company == null)
        {
            throw new NoCompanyException();
        }

        var c = await _connectwiseApi.GetCompanyCompaniesByIdAsync(company.Id, 
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
            null, null, null, _clientId);
        // A default contact is required because its Id becomes the opportunity's Contact.
        if (c.DefaultContact == null)
        {
            throw new NoDefaultContactException(companyId);
        }

        var teams = await _connectwiseApi.GetCompanyCompaniesByParentIdTeamsAsync(c.Id, 
            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
            null, null, null, _clientId);

        // Despite its name, this holds a member identifier string. If the flagged team exists but
        // has no member, the chain skips the "Sales Rep" team and goes straight to
        // DefaultSalesRepIdentity.
        var salesRepTeam = 
            (teams.FirstOrDefault(t => t.SalesFlag ?? false)
            ?? teams.FirstOrDefault(t => t.TeamRole != null && StringExtensions.EqualsCI(t.TeamRole.Name, "Sales Rep")))?.Member?.Identifier
            ?? createOpportunityOptions.DefaultSalesRepIdentity;

        // This rejects a null result, and also an empty or whitespace identifier that came from
        // either a member or the default.
        if (string.IsNullOrWhiteSpace(salesRepTeam))
        {
            throw new NoOpportunitySalesRepException(companyId);
        }

        // Unlike the ticket path, this sets no location, business unit, status, stage or type, and
        // ClosedDate comes from the options.
        var opportunity = await _connectwiseApi.PostSalesOpportunitiesAsync(_clientId, new Opportunity()
        {
            BillToCompany = c.BillToCompany,
            BillToSite = c.BillingSite,
            BillToContact = c.BillingContact,
            BillingTerms = c.BillingTerms,
            ExpectedCloseDate = DateTimeOffset.UtcNow,
            Company = new CompanyReference()
            {
                Identifier = companyId
            },
            Contact = new ContactReference()
            {
                Id = c.DefaultContact.Id
            },
            ClosedDate = createOpportunityOptions.ClosedDate,
            Name = createOpportunityOptions.Name,
            Notes = createOpportunityOptions.Notes,
            PrimarySalesRep = new MemberReference()
            {
                Identifier = salesRepTeam
            },
            ShipToCompany = c.BillToCompany,
            ShipToContact = c.BillingContact,
            ShipToSite = c.BillingSite
        });

        return opportunity.Id;
    }

    /// <summary>
    /// Asks for at most one charge code whose Name equals the argument, which is inserted between
    /// single quotes in the condition. With a page size of 1, SingleOrDefault sees zero or one
    /// result, and zero results throws InvalidOperationException.
    /// </summary>
    private async Task<int> GetChargeCodeIdByName(string chargeCode)
    {
        return ((await _connectwiseApi.GetTimeChargeCodesAsync(
            conditions: $"Name = '{chargeCode}'",
            fields: string.Empty,
            orderBy: string.Empty,
            children: null,
            childConditions: string.Empty,
            pageSize: 1, 
            page: 1, 
            fetchChildIds: null, 
            clientId: _clientId)).SingleOrDefault() 
            ?? throw new InvalidOperationException($"Can't find '{chargeCode}' charge code in Connect Wise")
            ).Id;
    }
}
