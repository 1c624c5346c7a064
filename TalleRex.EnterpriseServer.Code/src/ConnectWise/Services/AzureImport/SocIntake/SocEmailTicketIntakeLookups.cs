using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;
using Providers = TalleRex.Providers.Base;
using Tasks = TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;

public class SocEmailTicketIntakeLookups : ISocEmailTicketIntakeLookups
{
    // Link detection queries four tables; chunk ticket ids so a
    // large backfill batch does not emit one unbounded Contains() list.
    private const int LinkQueryChunkSize = 500;

    // ConnectWise company -> organizations is a tenant-wide roll-up. It changes
    // slowly; a tenant with hundreds of customers with many domains each would
    // otherwise be re-read from the database on every backfill batch.
    private static readonly TimeSpan CompanyCacheLifetime = TimeSpan.FromMinutes(10);

    private TalleRex.Base.Defer.Defer<IUserController> userController;
    private TalleRex.Base.Defer.Defer<IOrganizationController> organizationController;
    private IConnectWisePolicy connectWisePolicy;
    private IDbContextFactory dbContextFactory;
    private Tasks.ITaskManager taskManager;

    // Tenant-wide CRM differentiator -> customers, refreshed after
    // CompanyCacheLifetime. Keyed by ConnectWiseCompanyId.
    private Dictionary<string, List<UserInfo>> _customersByCompany;
    private DateTime _customersLoadedUtc;

    // Domain-matched candidates per company within the current snapshot; cleared
    // with the customer cache so a later domain change cannot be served stale.
    private readonly Dictionary<string, IReadOnlyCollection<CompanyOrganizationRule.Candidate>> _candidatesByCompany;

    public SocEmailTicketIntakeLookups(
        TalleRex.Base.Defer.Defer<IUserController> userController,
        TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
        IConnectWisePolicy connectWisePolicy,
        IDbContextFactory dbContextFactory,
        Tasks.ITaskManager taskManager)
    {
        this.userController = userController;
        this.organizationController = organizationController;
        this.connectWisePolicy = connectWisePolicy;
        this.dbContextFactory = dbContextFactory;
        this.taskManager = taskManager;
        _candidatesByCompany = new Dictionary<string, IReadOnlyCollection<CompanyOrganizationRule.Candidate>>(StringComparer.OrdinalIgnoreCase);
    }

    public bool IsSocPipelineEnabled()
    {
        // The master switch: BOT_POLICY_ENABLED gates the whole pipeline even when the
        // per-feature toggle is on.
        var botPolicy = userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.BOT_POLICY);
        return botPolicy is not null
            && botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_ENABLED, false)
            && botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_SECURITY, false);
    }

    public IReadOnlyCollection<string> GetSocBoardNames()
    {
        var settings = connectWisePolicy.GetSettings();
        // With the integration off or no settings, no board qualifies, so IsSocBoard is false for
        // every ticket.
        if (settings is not { IntegrationEnabled: true })
            return Array.Empty<string>();

        // A missing BOT_POLICY setting yields null, which ParseBoardList turns into no extra
        // boards.
        var socBoardsRaw = userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.BOT_POLICY)?[UserSettings.BOT_POLICY_TICKET_SECURITY_SOC_BOARDS];
        var extraBoards = ParseBoardList(socBoardsRaw);

        // The two configured boards come first, then the extra list; blanks are dropped and
        // duplicates ignoring case collapse to the first spelling.
        return new[] { settings.TicketBoardName, settings.TicketEmailSecurityAlertBoardName }
            .Concat(extraBoards)
            .Where(b => !string.IsNullOrWhiteSpace(b))
            .Select(b => b.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    public static IReadOnlyList<string> ParseBoardList(string value)
        => string.IsNullOrWhiteSpace(value)
            ? Array.Empty<string>()
            : value
                .Split(new[] { ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(b => b.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();

    public HashSet<int> GetIncidentOrRiskLinkedTicketIds(IReadOnlyCollection<int> ticketIds)
    {
        var result = new HashSet<int>();
        // An empty id list returns at once without opening a database context.
        if (ticketIds.Count == 0)
            return result;

        using var db = dbContextFactory.Create();
        // Ids are de-duplicated before chunking, so 1,200 ids with repeats become at most three
        // queries of 500 per table.
        foreach (var chunk in ticketIds.Distinct().Chunk(LinkQueryChunkSize))
        {
            var ids = chunk.ToList();
            // The four tables are unioned into one set; a ticket linked in several tables appears
            // once.
            result.UnionWith(db.ConnectWiseIncident.Where(x => ids.Contains(x.TicketId)).Select(x => x.TicketId));
            result.UnionWith(db.ConnectWiseRiskyUser.Where(x => ids.Contains(x.TicketId)).Select(x => x.TicketId));
            result.UnionWith(db.ConnectWiseRiskySignIn.Where(x => ids.Contains(x.TicketId)).Select(x => x.TicketId));
            result.UnionWith(db.ConnectWiseRiskDetectionTickets.Where(x => ids.Contains(x.TicketId)).Select(x => x.TicketId));
        }

        return result;
    }

    /// <summary>
    /// Organizations of every TalleRex customer whose ConnectWise company
    /// identifier matches the ticket's CompanyIdentifier - the tenant-wide CRM
    /// differentiator. Each carries the organization's email domain roll-up
    /// for the sender-domain fallback.
    /// </summary>
    public IReadOnlyCollection<CompanyOrganizationRule.Candidate> GetOrganizationCandidates(string companyIdentifier)
    {
        // A null companyIdentifier throws here; the key is trimmed and looked up ignoring case in
        // both caches.
        var key = companyIdentifier.Trim();

        // Candidates are cheap DTOs over the customer cache; a small dictionary
        // avoids rebuilding them for every message of a busy company in a batch.
        if (_candidatesByCompany.TryGetValue(key, out var cached) && DateTime.UtcNow - _customersLoadedUtc < CompanyCacheLifetime)
            return cached;

        if (_customersByCompany is null || DateTime.UtcNow - _customersLoadedUtc >= CompanyCacheLifetime)
        {
            // Reload, timestamp and clearing the candidate cache happen together so candidates
            // never outlive the snapshot they were built from.
            _customersByCompany = LoadCustomersByCompany();
            _customersLoadedUtc = DateTime.UtcNow;
            _candidatesByCompany.Clear();
        }

        var candidates = new List<CompanyOrganizationRule.Candidate>();
        // An unknown company yields an empty list, which is cached too, so repeated misses in a
        // batch skip the organization lookups.
        if (_customersByCompany.TryGetValue(key, out var customers))
        {
            foreach (var user in customers)
            {
                foreach (var organization in organizationController.Value.GetAllOrganizationsByUserId(user.UserId))
                {
                    // Blank domain names are dropped so they cannot reach DomainMatches.
                    var domains = organizationController.Value.GetOrganizationDomains(organization.Id, false)
                        .Select(d => d.DomainName)
                        .Where(d => !string.IsNullOrWhiteSpace(d))
                        .ToArray();

                    candidates.Add(new CompanyOrganizationRule.Candidate(organization.Id, domains));
                }
            }
        }

        _candidatesByCompany[key] = candidates;
        return candidates;
    }

    private Dictionary<string, List<UserInfo>> LoadCustomersByCompany()
    {
        // Customers without a company id are excluded; ids differing only by case or surrounding
        // spaces share one group.
        var customers = userController.Value.GetUsers(1, true, false, false)
            .Where(u => !string.IsNullOrWhiteSpace(u.ConnectWiseCompanyId))
            .GroupBy(u => u.ConnectWiseCompanyId.Trim(), StringComparer.OrdinalIgnoreCase);

        var result = customers.ToDictionary(
            g => g.Key,
            g => g.ToList(),
            StringComparer.OrdinalIgnoreCase);

        taskManager.Write($"SOC email ticket intake: {result.Count} ConnectWise companies mapped to TalleRex customers.");
        return result;
    }
}
