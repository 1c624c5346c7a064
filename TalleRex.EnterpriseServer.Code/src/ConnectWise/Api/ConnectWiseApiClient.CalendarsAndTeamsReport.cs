using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

/// <summary>
/// This class implements the client library of the CW API call library.
/// </summary>
public partial class ConnectWiseApiClient
{
    public async Task<CompanyTeamsReport> GetCompanyTeamsReport()
    {
        var report = new CompanyTeamsReport();
        // The role names are sorted once here and reused as column order for every company, so the
        // per-company loop depends on this list being complete.
        var teamRoles = await _connectwiseApi.GetCompanyTeamRolesAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId);
        report.TeamRoles = teamRoles.Select(t => t.Name).Order().ToList();

        // All company pages are gathered before processing; each company then triggers several
        // further API calls in sequence, so the report's cost grows with the company count.
        var companies = await RequestHelper.GetAllPagesAsync<Company>(async (page, pageSize) =>
            await _connectwiseApi.GetCompanyCompaniesAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId), null);

        foreach (var company in companies)
        {
            var item = new CompanyTeamsItem()
            {
                Id = company.Id,
                Identifier = company.Identifier,
                Name = company.Name
            };

            item.Status = company.Status?.Name;
            item.CustomerType = String.Join(", ", company.Types.Select(t => t.Name).Order());
            item.Market = company.Market?.Name;

            // The contact lookups run only when the default contact has a positive id; otherwise
            // the name, phone and email fields stay unset.
            if (company.DefaultContact is { Id: > 0 })
            {
                var contact = await _connectwiseApi.GetCompanyContactsByIdAsync(company.DefaultContact.Id.Value, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId);
                // With a null contact this still yields a single space rather than null.
                item.PrimaryName = contact?.FirstName + " " + contact?.LastName;
                // The extension is appended only when present, e.g. "555-0100 +12 (Direct)";
                // without one it reads "555-0100 (Direct)".
                item.Phone = contact?.DefaultPhoneNbr +
                             (String.IsNullOrEmpty(contact?.DefaultPhoneExtension) ? "" : " +" + contact.DefaultPhoneExtension) + 
                             " (" + contact?.DefaultPhoneType + ")";
                var emails = await _connectwiseApi.GetCompanyContactsByParentIdCommunicationsAsync(company.DefaultContact.Id.Value, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId);
                // Only the first communication whose type is named "Email" is taken; none gives a
                // null email.
                item.Email = emails.FirstOrDefault(c => c.Type.Name == "Email")?.Value;
            }

            // Sorting by date descending with a page size of 1 fetches only the newest invoice for
            // this company; no invoices leaves LastInvoice null.
            var invoices =
                await _connectwiseApi.GetFinanceInvoicesAsync($"{nameof(Company)}/{nameof(Company.Id)} = {company.Id}",
                    String.Empty, String.Empty, "Date desc", String.Empty, null, 1, null, _clientId);
            item.LastInvoice = invoices.FirstOrDefault()?.Date;

            var companyTeams = await _connectwiseApi.GetCompanyCompaniesByParentIdTeamsAsync(company.Id, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId);
            foreach (var teamRole in report.TeamRoles)
            {
                // Each role from the sorted role list gets a key even when the company has no
                // member in it, so every item carries the same columns in the same order. If
                // several entries share a role, only the first member returned is used.
                item.TeamMembers.Add(teamRole, companyTeams.FirstOrDefault(t => t.TeamRole?.Name == teamRole)?.Member?.Identifier);
            }

            report.Items.Add(item);
        }

        // Companies are added in page order, so the final list is re-sorted by name.
        report.Items = report.Items.OrderBy(i => i.Name).ToList();

        return report;
    }

    /// <summary>Get the calendar associated with a specific location.</summary>
    public async Task<Calendar?> GetLocationCalendarAsync(int locationId)
    {
        try
        {
            var location = await _connectwiseApi.GetSystemLocationsByIdAsync(locationId, null, null, null, null, null, null, null, null, _clientId);
            // A location without a calendar returns null, the same result as a failed lookup.
            if (location?.Calendar?.Id != null)
            {
                return await _connectwiseApi.GetScheduleCalendarsByIdAsync(location.Calendar.Id.Value, null, null, null, null, null, null, null, null, _clientId);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed so the caller can fall back to another calendar.
            _taskManager?.WriteError(ex, $"Error retrieving calendar for location {locationId}");
        }
        return null;
    }

    /// <summary>Get the business hours calendar for a user. If the user does not have a calendar, it will try to find a business hours calendar based on the user's default location. If the user's default location does not have a calendar, it will return the default business hours calendar.</summary>
    public async Task<Calendar?> GetBusinessHoursCalendarForMemberAsync(string userIdentifier)
    {
        // The lookup order is member calendar, then default location calendar, then the default
        // calendar.
        try
        {
            var member = GetSystemMemberByIdentifier(userIdentifier);

            if (member?.Calendar?.Id != null)
            {
                var calendar = await _connectwiseApi.GetScheduleCalendarsByIdAsync(member.Calendar.Id.Value, null, null, null, null, null, null, null, null, _clientId);
                // A calendar id that resolves to nothing falls through to the location check
                // instead of returning null.
                if (calendar != null)
                {
                    return calendar;
                }
            }

            if (member?.DefaultLocation?.Id != null)
            {
                var locationCalendar = await GetLocationCalendarAsync(member.DefaultLocation.Id.Value);
                if (locationCalendar != null)
                {
                    _taskManager?.Write($"Using location calendar for member {userIdentifier} (Location: {member.DefaultLocation.Name})");
                    return locationCalendar;
                }
            }

            // If we couldn't find a calendar for the member or the member's default location, return the default calendar
            return await GetScheduleDefaultCalendarAsync();
        }
        catch (Exception ex)
        {
            _taskManager?.WriteError(ex, $"Error retrieving business hours calendar for user {userIdentifier}");
            // Any failure still returns the default calendar, so callers get a calendar whenever
            // the default lookup succeeds.
            return await GetScheduleDefaultCalendarAsync();
        }
    }

    /// <summary>
    /// Get a ticket by its ID (internal ConnectWise's identifier not the ticket's human readable id) This method directly calls the ConnectWise API and returns wrapped ticket.
    /// </summary>
    /// <param name="ticketId">The ticket id.</param>
    /// <param name="includeInfoProperties">Whether to include info in the result's Info property.</param>
    /// <returns>The ticket this method fetches.</returns>
    public async Task<ConnectWiseApiTicket?> GetTicketById(int ticketId, bool includeInfoProperties = false)
    {
        var ticket = await _connectwiseApi.GetServiceTicketsByIdAsync(ticketId, null, null, null, null, null);
        var result = ConvertTicket(ticket);

        // Info properties are filled only on request, since finding them is extra work.
        if (result is not null && includeInfoProperties)
        {
            result.Severity = ticket.Severity is null ? null : (ConnectWiseApiTicketSeverity)ticket.Severity.Value;
        }
        return result;
    }
}
