/*
 * Scores a ticket's SLA compliance on three gates, respond, plan and resolve, each as elapsed
 * minutes divided by target minutes. Before scoring, the per-priority overrides of the ticket's
 * SLA type may replace its target hours. Those SLA types are loaded through the API client on
 * first need and cached in this instance for later tickets. The override must run before the
 * calculation, because the ratios divide by the hours it may change. The overall score is 1 or 0
 * only when all three gates have targets, and null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public class SlaService : ISlaService
{
    private readonly IApiService _apiService;
    private readonly ITaskManager _taskManager;
    /// <summary>
    /// Null until the first ticket that has an SLA name. Once loaded, it is not reloaded for the
    /// lifetime of this instance.
    /// </summary>
    private List<SlaType> _slaTypes;

    public SlaService(IApiService apiService, ITaskManager taskManager)
    {
        _apiService = apiService;
        _taskManager = taskManager;
    }

    public async Task SlaScoring(TicketIndex ticket)
    {
        _taskManager.Write($"SlaScoring, Fixing hours Dependency on Priority, Ticket {ticket.Id}");
        await FixHoursDependOnPriority(ticket);
        _taskManager.Write($"SlaScoring, Calculating Sla score, Ticket {ticket.Id}");
        CalculateSlaScore(ticket);
    }

    /// <summary>
    /// A gate with a null or zero target gets a null score. For example, respond 30 min against 1 h
    /// gives 0.5, plan 60 min against 2 h gives 0.5, and resolve 600 min against 8 h gives 1.25, so
    /// the overall score is 0.
    /// </summary>
    private void CalculateSlaScore(TicketIndex ticket)
    {
        if (ticket.RespondedHours > 0)
        {
            // The backfilled value is written back to the ticket, so the corrected minutes are
            // kept with it as well as used in the ratio.
            ticket.RespondMinutes = CorrectRespondMinutes(ticket);
            ticket.SlaScoreRespond = ScoreGate(ticket, nameof(TicketIndex.RespondMinutes), ticket.RespondMinutes, ticket.RespondedHours);
        }
        else
            ticket.SlaScoreRespond = null;

        if (ticket.ResplanHours > 0)
            ticket.SlaScorePlan = ScoreGate(ticket, nameof(TicketIndex.ResPlanMinutes), ticket.ResPlanMinutes, ticket.ResplanHours);
        else
            ticket.SlaScorePlan = null;

        if (ticket.ResolutionHours > 0)
            ticket.SlaScoreResolved = ScoreGate(ticket, nameof(TicketIndex.ResolveMinutes), ticket.ResolveMinutes, ticket.ResolutionHours);
        else
            ticket.SlaScoreResolved = null;

        if (ticket.SlaScoreRespond != null && ticket.SlaScorePlan != null && ticket.SlaScoreResolved != null)
            ticket.SlaScore = ticket.SlaScoreRespond <= 1 && ticket.SlaScorePlan <= 1 && ticket.SlaScoreResolved <= 1 ? 1 : 0;
        else
        {
            ticket.SlaScore = null;
            _taskManager.WriteWarning($"Can't calculate SLA (#{ticket.Id}). " +
                                      $"ResolutionHours, ResplanHours or RespondedHours is null or zero " +
                                      $"('{ticket.ResolutionHours}','{ticket.ResplanHours}','{ticket.RespondedHours}') -- " +
                                      $"no SLA target applies to this ticket, so it is excluded from SLA reporting.");
        }
    }

    // A null elapsed time on a gate that has a target is treated as 0 elapsed, so the gate passes;
    // a warning is written so this does not silently inflate the compliance figures.
    private double ScoreGate(TicketIndex ticket, string minutesFieldName, int? elapsedMinutes, int? targetHours)
    {
        if (elapsedMinutes == null)
        {
            _taskManager.WriteWarning($"SLA gate '{minutesFieldName}' is null on ticket #{ticket.Id} but a " +
                                      $"target of {targetHours}h applies. Treating the elapsed time as 0, so this gate passes. " +
                                      $"If this appears in volume, the ConnectWise SLA clocks are not being stamped and the " +
                                      $"compliance figures are flattered.");
        }

        // Callers reach this only when the target is above zero, so targetHours is never null
        // here. For example, 90 min against a 2 h target gives 90 / 120 = 0.75.
        return (elapsedMinutes ?? 0) / (targetHours!.Value * 60.0);
    }

    private int? CorrectRespondMinutes(TicketIndex ticket)
    {
        // Backfills only when the minutes are missing and a response date exists. For example,
        // entered at 09:00 and responded at 10:30 gives 90, rounded to whole minutes. These are
        // calendar minutes, and a parse failure leaves the value null.
        if (ticket.RespondMinutes == null && !string.IsNullOrEmpty(ticket.DateResponded))
        {
            _taskManager.Write("RespondMinutes is null, attempting to calculate from dates");

            if (DateTime.TryParse(ticket.DateEntered, out var dateEntered) &&
                DateTime.TryParse(ticket.DateResponded, out var dateResponded))
            {
                var minutes = (int)MathNet.Numerics.Precision.Round((dateResponded - dateEntered).TotalMinutes, 0);
                _taskManager.Write($"Calculated RespondMinutes = {minutes}. ticket.DateEntered {ticket.DateEntered}, ticket.DateResponded {ticket.DateResponded}");

                return minutes;
            }
            else
                _taskManager.WriteError($"Can't parse ticket.DateEntered {ticket.DateEntered} or ticket.DateResponded {ticket.DateResponded}.");
        }

        return ticket.RespondMinutes;
    }

    private async Task FixHoursDependOnPriority(TicketIndex ticket)
    {
        // With no SLA name, the ticket keeps its own target hours, and no SLA types are loaded.
        if (string.IsNullOrEmpty(ticket.Sla?.Name))
        {
            _taskManager.Write($"Sla is empty on ticket {ticket.Id}");
            return;
        }

        if (_slaTypes == null)
            await LoadSlaTypes();

        // The SLA type is matched by exact, case-sensitive name, and the first match wins.
        var ticketSlaName = _slaTypes.Find(s => s.Name == ticket.Sla.Name);

        if (ticketSlaName == null)
        {
            _taskManager.WriteError($"Can't find Sla Type '{ticket.Sla.Name}' in allowed Sla Type List '{string.Join(", ", _slaTypes.Select(s => s.Name))}'");
            return;
        }

        // The override is chosen by matching the priority name. With no match, the ticket keeps
        // its hours.
        var priorityChange = ticketSlaName.PriorityChanges.Find(p => p.Priority.Name == ticket.Priority?.Name);

        if (priorityChange == null)
            return;

        _taskManager.Write($"Sla '{ticket.Sla.Name}' will be fixed because is overriden for Priority {ticket.Priority?.Name} (ticket #{ticket.Id})");

        // Only the fields the override sets replace the ticket's hours, and the rest keep their
        // current values.
        if (priorityChange.RespondHours != null)
            ticket.RespondedHours = Convert.ToInt32(priorityChange.RespondHours);

        if (priorityChange.PlanWithin != null)
            ticket.ResplanHours = Convert.ToInt32(priorityChange.PlanWithin);

        if (priorityChange.ResolutionHours != null)
            ticket.ResolutionHours = Convert.ToInt32(priorityChange.ResolutionHours);
    }

    private async Task LoadSlaTypes()
    {
        // Sends one request for all SLAs, then one request per SLA for its priority overrides.
        var slaResult = await _apiService.GetClient().GetServiceSLAsAsync(string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, null, _apiService.GetClientId());
        var slas = slaResult.ToList(EsMapper.ToSlaType);

        foreach (var sla in slas)
        {
            var slaPriorityResult = await _apiService.GetClient().GetServiceSLAsByParentIdPrioritiesAsync(sla.Id, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, null, _apiService.GetClientId());
            sla.PriorityChanges = slaPriorityResult.ToList(EsMapper.ToSlaTypePriority);
        }

        // Assigned only after every request succeeds, so if any request fails the cache stays null
        // and the next ticket tries the load again.
        _slaTypes = slas;
    }
}
