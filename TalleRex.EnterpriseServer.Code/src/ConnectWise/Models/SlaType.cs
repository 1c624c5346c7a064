/*
 * Describes an SLA type's respond, plan-within and resolution targets, each as nullable hours and
 * percent, plus a list of per-priority entries that repeat the same targets keyed by a
 * ConnectWiseRef priority.
 */
using System.Collections.Generic;
using Microsoft.Graph.Models.ExternalConnectors;
using System.Text.Json.Serialization;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public class SlaType
{
	public int Id { get; set; }
	public string Name { get; set; }
	/// <summary>
	/// Nullable so that an unset target stays distinct from 0.
	/// </summary>
	public double? RespondHours { get; set; }
	public int? RespondPercent { get; set; }
	public double? PlanWithin { get; set; }
	public int? PlanWithinPercent { get; set; }
	public double? ResolutionHours { get; set; }
	public int? ResolutionPercent { get; set; }
	/// <summary>
	/// Not initialized, so it is null unless it is set or deserialized.
	/// </summary>
	public List<SlaTypePriority> PriorityChanges { get; set; }
}

public class SlaTypePriority
{
	public int Id { get; set; }
	public ConnectWiseRef Priority { get; set; }
	public double? RespondHours { get; set; }
	public int? RespondPercent { get; set; }
	public double? PlanWithin { get; set; }
	public int? PlanWithinPercent { get; set; }

	public double? ResolutionHours { get; set; }
	public int? ResolutionPercent { get; set; }
}
