/*
 * Stores and reads one SOC investigation text per organization and ConnectWise ticket, and builds
 * a browser link to that ticket. Save rejects a missing ticket id, empty text or a ticket outside
 * the organization before opening the database, then trims and cuts the text and inserts or
 * overwrites the row in a single SaveChanges. Get reads the same key without tracking and copies
 * it into a SocIncidentInvestigationInfo. TicketUrl reads the ConnectWise settings through the
 * user controller and hands them to BuildTicketUrl; any failure there comes back as null rather
 * than an exception.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.GuardedActions;

/// <summary>
/// Stores the SOC's investigation of an incident, one row per (organization, ConnectWise ticket).
/// A row that already exists is overwritten by a later save.
/// </summary>
public sealed class SocIncidentInvestigationController : ISocIncidentInvestigationController
{
    /// <summary>Above this the investigation is cut with a note.</summary>
    public const int MaxLength = 60000;

    /// <summary>Appended to an investigation that was cut.</summary>
    public const string CutNote = "\n\n… (cut: the full investigation is on the ConnectWise ticket and the SOC Teams card)";

    private readonly IDbContextFactory _dbContextFactory;
    private readonly ITaskManager _taskManager;
    private readonly Defer<ITicketEmailSource> _ticketSource;
    /// <summary>
    /// Optional: when no user controller is given, TicketUrl always returns null.
    /// </summary>
    private readonly Defer<IUserController>? _userController;
    /// <summary>
    /// Injectable clock; one reading per save sets both CreatedDateUtc and UpdatedDateUtc, so a new
    /// row has them equal.
    /// </summary>
    private readonly Func<DateTime> _utcNow;

    public SocIncidentInvestigationController(
        IDbContextFactory dbContextFactory,
        ITaskManager taskManager,
        Defer<ITicketEmailSource> ticketSource,
        Defer<IUserController>? userController = null,
        Func<DateTime>? utcNow = null)
    {
        _dbContextFactory = dbContextFactory;
        _taskManager = taskManager;
        _ticketSource = ticketSource;
        _userController = userController;
        _utcNow = utcNow ?? (() => DateTime.UtcNow);
    }

    public void Save(int itemId, int ticketId, string investigation, GuardedActionCaller caller)
    {
        if (ticketId <= 0)
        {
            throw new ArgumentException("A ConnectWise ticket id is required.", nameof(ticketId));
        }

        if (string.IsNullOrWhiteSpace(investigation))
        {
            throw new ArgumentException("The investigation is empty.", nameof(investigation));
        }

        // Ownership is checked before the text is cut or a context is created, so a ticket of
        // another company never gets a row.
        if (!TicketOwnership.Belongs(_ticketSource.Value, itemId, ticketId))
        {
            throw new InvalidOperationException($"Ticket {ticketId} is not a ticket of this organization's ConnectWise company.");
        }

        // Trimming before Cut keeps surrounding whitespace from counting toward MaxLength.
        var text = Cut(investigation.Trim());
        var now = _utcNow();
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // The lookup and the insert are separate steps, so two saves racing on a new ticket can
        // both take the insert branch; the loser's text is not retried.
        var existing = db.SocIncidentInvestigation.FirstOrDefault(i => i.ItemId == itemId && i.CwTicketId == ticketId);
        if (existing is null)
        {
            db.SocIncidentInvestigation.Add(new SocIncidentInvestigationEntity
            {
                ItemId = itemId,
                CwTicketId = ticketId,
                Investigation = text,
                WrittenBy = caller.Label,
                CreatedDateUtc = now,
                UpdatedDateUtc = now
            });
        }
        else
        {
            // An overwrite leaves CreatedDateUtc as it was and moves only UpdatedDateUtc.
            existing.Investigation = text;
            existing.WrittenBy = caller.Label;
            existing.UpdatedDateUtc = now;
        }

        try
        {
            db.SaveChanges();
        }
        catch (Microsoft.EntityFrameworkCore.DbUpdateException ex)
        {
            // A concurrent save of the same ticket got there first; the conflict is only logged.
            _taskManager.WriteWarning($"The investigation of ticket {ticketId} (organization {itemId}) was saved by a concurrent pass: {ex.Message}");
        }
    }

    public SocIncidentInvestigationInfo? Get(int itemId, int ticketId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        // The row is only read and mapped, so change tracking is skipped.
        var row = db.SocIncidentInvestigation.AsNoTracking().FirstOrDefault(i => i.ItemId == itemId && i.CwTicketId == ticketId);
        return row is null ? null : new SocIncidentInvestigationInfo
        {
            ItemId = row.ItemId,
            TicketId = row.CwTicketId,
            Investigation = row.Investigation,
            WrittenBy = row.WrittenBy,
            UpdatedDateUtc = row.UpdatedDateUtc
        };
    }

    public string? TicketUrl(int ticketId)
    {
        if (_userController is null || ticketId <= 0)
        {
            return null;
        }

        try
        {
            // Server settings are the user settings of the default account (user 1).
            var settings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.CONNECT_WISE_POLICY);
            // A null settings object passes nulls through, and BuildTicketUrl then returns null.
            return BuildTicketUrl(settings?[UserSettings.CONNECT_WISE_POLICY_API_URL],
                                  settings?[UserSettings.CONNECT_WISE_POLICY_COMPANY_ID], ticketId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"The ConnectWise link of ticket {ticketId} could not be built");
            return null;
        }
    }

    /// <summary>https://{company}.connectwise.com/v4_6_release/apis/3.0/ → the tenant's employee view of the ticket.</summary>
    public static string? BuildTicketUrl(string? apiUrl, string? companyId, int ticketId)
    {
        // An address with only the root segment (Segments.Length 1) has no version segment to
        // keep, so no link is built.
        if (string.IsNullOrWhiteSpace(apiUrl) || !Uri.TryCreate(apiUrl.Trim(), UriKind.Absolute, out var uri) || uri.Segments.Length < 2)
        {
            return null;
        }

        // For a path of /v4_6_release/apis/3.0/, Segments are "/", "v4_6_release/", "apis/",
        // "3.0/", so version is the scheme and host plus "/v4_6_release", dropping the API part.
        var version = uri.GetLeftPart(UriPartial.Authority) + uri.Segments[0] + uri.Segments[1].TrimEnd('/');
        // A null companyId becomes an empty companyName parameter; the value is escaped so spaces
        // or ampersands cannot break the query string.
        return $"{version}/services/system_io/Service/fv_sr100_request.rails?service_recid={ticketId}&companyName={Uri.EscapeDataString(companyId ?? string.Empty)}";
    }

    /// <summary>Drops a trailing high surrogate, so the cut investigation is still valid text.</summary>
    public static string Cut(string text)
    {
        if (text.Length <= MaxLength)
        {
            return text;
        }

        // Room is left for the note, so the result is exactly MaxLength long, or one shorter after
        // a dropped surrogate; a 60001-character text keeps its first 60000 minus CutNote.Length
        // characters.
        var kept = text.Substring(0, MaxLength - CutNote.Length);
        // A high surrogate at the end is half of a pair whose low half fell past the cut.
        if (char.IsHighSurrogate(kept[kept.Length - 1]))
        {
            kept = kept.Substring(0, kept.Length - 1);
        }

        return kept + CutNote;
    }
}
