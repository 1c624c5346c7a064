using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.Providers.Base.Common;
using TalleRex.Base.BaseProxy.Base.Models;
using ModelContextProtocol.Protocol;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TalleRex.EnterpriseServer.BaseApiService
{
  /// <summary>
  /// The one path from an endpoint or a tool call to a decided action.
  ///
  /// A method marked [GuardedAction] contains its own action and nothing else: no authorization, no
  /// envelope, no audit row. The endpoint filter and the Model Context Protocol (MCP) tool call each
  /// build their request through BuildRequest, so both surfaces arrive at the same decision.
  /// </summary>
  public static class GuardedActionPipeline
  {
    // ==============================================================
    // Building a request from a marked method
    // ==============================================================

    /// <summary>
    /// The contract of a guarded action, or null for a method that is not one.
    /// </summary>
    public static GuardedActionAttribute GuardOf(MethodInfo method) =>
      method.GetCustomAttribute<GuardedActionAttribute>(inherit: true);

    /// <summary>
    /// A guarded action's request, built from the method's contract and its arguments.
    /// </summary>
    /// <param name="argument">Reads one of the method's own parameters by resolved value.</param>
    /// <returns>Null when the contract cannot be honoured — see <paramref name="error"/>.</returns>
    public static GuardedActionRequest BuildRequest(MethodInfo method, GuardedActionAttribute guard,
      Func<ParameterInfo, object> argument, GuardedActionCaller caller, out string error)
    {
      error = null;
      var parameters = method.GetParameters();

      // Every guarded action is rooted in an organization, so an action without one is mis-wired.
      if (parameters.FirstOrDefault(p => p.GetCustomAttribute<OrgItemIdAttribute>() != null) is not { } orgParameter ||
          !TryInt(argument(orgParameter), out var itemId) || itemId <= 0)
      {
        error = method.Name + " is a guarded action and needs the organization (itemId).";
        return null;
      }

      var targets = new List<object>();
      // Targets keep the order of TargetParameters, so the same contract always yields the same
      // target identity. A misspelt name fails the whole request rather than being skipped.
      foreach (var name in guard.TargetParameters)
        if (parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.Ordinal)) is not { } p)
        {
          error = method.Name + " names the target parameter '" + name + "', which it does not have.";
          return null;
        }
        else
        {
          targets.Add(GuardedActionTargets.Alias(guard.TargetAliases, name, argument(p)));
        }

      int? approvalId = null;
      // Approval and ticket ids are optional. A missing parameter, an unparseable value or one
      // that is zero or below leaves them null instead of refusing.
      if (parameters.FirstOrDefault(p => string.Equals(p.Name, guard.ApprovalIdParameter, StringComparison.Ordinal)) is { } approval
          && TryInt(argument(approval), out var a) && a > 0)
        approvalId = a;

      int? ticketId = null;
      if (parameters.FirstOrDefault(p => string.Equals(p.Name, guard.TicketIdParameter, StringComparison.Ordinal)) is { } ticket
          && TryInt(argument(ticket), out var t) && t > 0)
        ticketId = t;

      return new GuardedActionRequest(
        itemId, method.Name, guard.Tier, guard.BotPolicyKey,
        GuardedActionTargets.Identity(targets), guard.ReadOnlyTenantGate, guard.Reverses,
        approvalId, ticketId, caller);
    }

    // ==============================================================
    // The refusal and the two successes, in the vocabulary each surface uses
    // ==============================================================

    /// <summary>Thrown from the Model Context Protocol tool's body, so a turned-away call reads as the
    /// refusal the guardrail produced rather than as an unhandled error.</summary>
    public static BusinessErrorException RefusalException(GuardedActionDecision decision)
    {
      // Only a missing or disabled tool gets its own code; every other refusal reason shares one
      // code, and decision.Message carries the detail.
      var code = decision.Refusal == GuardedActionRefusal.ToolMissingOrDisabled
        ? -5312
        : -55;

      return BusinessErrorCodes.Exception(code, decision.Message);
    }

    /// <summary>
    /// A repeat that found what it was asked to do done — a success: Executed false because nothing
    /// was done <em>now</em>, Message as the fact, and the identity of what made it so.
    /// </summary>
    public static GuardedActionResult AlreadyDone(GuardedActionRequest request, GuardedActionDecision decision) =>
      new GuardedActionResult
      {
        Executed = false,
        AlreadyDone = true,
        Message = decision.Message,
        Action = request.Action,
        Target = request.TargetIdentity,
        Tier = request.Tier.ToString(),
        ExecutionId = decision.ExecutionId,
        ApprovalId = decision.ApprovalId
      };

    /// <summary>
    /// The author does not set these, the framework stamps them, and only where the action has not
    /// spoken. <see cref="GuardedActionResult.Executed"/> is left alone.
    /// </summary>
    public static void Stamp(GuardedActionResult result, GuardedActionRequest request, GuardedActionDecision decision)
    {
      result.Action ??= request.Action;
      result.Target ??= request.TargetIdentity;
      result.Tier ??= request.Tier.ToString();
      if (result.ExecutionId == null)
        result.ExecutionId = decision.ExecutionId;
      if (result.ApprovalId == null)
        result.ApprovalId = decision.ApprovalId;
    }

    /// <summary>
    /// For MCP, where the method's result reaches the caller as structured content and as serialized
    /// text content; the envelope fields are stamped into both.
    /// </summary>
    public static void StampMcpResult(CallToolResult result, GuardedActionRequest request, GuardedActionDecision decision)
    {
      // An MCP error result is never stamped, so its text stays exactly as produced.
      if (result == null || result.IsError == true)
        return;

      // The structured object output, if the method returned the envelope.
      if (result.StructuredContent is { } structuredContent && JsonNode.Parse(structuredContent.GetRawText()) is JsonObject structuredObject && StampObject(structuredObject, request, decision))
        result.StructuredContent = System.Text.Json.JsonSerializer.SerializeToElement(structuredObject);

      // The serialized content blocks get the envelope fields patched into their JSON too.
      foreach (var block in (result.Content ?? new List<ContentBlock>()).OfType<TextContentBlock>())
      {
        if (string.IsNullOrWhiteSpace(block.Text))
          continue;
        try
        {
          // A block is rewritten only when something was actually added. Text that is not a JSON
          // object, or is already complete, keeps its original formatting.
          if (JsonNode.Parse(block.Text) is JsonObject json && StampObject(json, request, decision))
            block.Text = json.ToJsonString(McpSecretMasking.SerializerOptions);
        }
        catch (System.Text.Json.JsonException)
        {
          // Not valid JSON — nothing to stamp into.
        }
      }
    }

    /// <summary>Patches the envelope fields into a JSON object in place if it is a guarded-action
    /// result (recognised by 'executed')</summary>
    private static bool StampObject(JsonObject obj, GuardedActionRequest request, GuardedActionDecision decision)
    {
      // Only JSON that carries 'executed' is treated as the envelope; any other object returned by
      // a tool is left as it is.
      if (!obj.ContainsKey("executed"))
        return false;

      var changed = false;
      changed |= SetIfMissing(obj, "action", request.Action);
      changed |= SetIfMissing(obj, "target", request.TargetIdentity);
      changed |= SetIfMissing(obj, "tier", request.Tier.ToString());
      changed |= SetIfMissing(obj, "executionId", decision.ExecutionId);
      changed |= SetIfMissing(obj, "approvalId", decision.ApprovalId);
      return changed;
    }

    private static bool SetIfMissing(JsonObject obj, string name, string value)
    {
      // A property that is present but explicitly null counts as missing and gets filled. A null
      // value from the request or decision never overwrites anything.
      if (value == null || (obj.TryGetPropertyValue(name, out var current) && current != null))
        return false;

      obj[name] = value;
      return true;
    }

    private static bool SetIfMissing(JsonObject obj, string name, int? value)
    {
      if (!value.HasValue || (obj.TryGetPropertyValue(name, out var current) && current != null))
        return false;

      obj[name] = value.Value;
      return true;
    }

    private static bool TryInt(object value, out int result)
    {
      switch (value)
      {
        case int i:
          result = i;
          return true;
        // A long outside the int range falls through to the default branch, where int.TryParse
        // fails too, so it is rejected instead of truncated.
        case long l when l is >= int.MinValue and <= int.MaxValue:
          result = (int)l;
          return true;
        case null:
          result = 0;
          return false;
        default:
          // Parsing uses the invariant culture, so a string such as "42" reads the same on any
          // server locale. Decimals and empty strings fail.
          return int.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), out result);
      }
    }

    /// <summary>
    /// The endpoint form: a 403 carrying what stopped the action.
    /// </summary>
    public static Microsoft.AspNetCore.Mvc.JsonResult RefusalResult(GuardedActionDecision decision)
    {
      var failure = RefusalException(decision);

      // The 403 carries the same serialized BusinessErrorException that the MCP surface throws, so
      // both surfaces report one refusal in the same shape.
      return new Microsoft.AspNetCore.Mvc.JsonResult(new FailedApiResponse
      {
        Message = failure.Errors[0].Message,
        ExceptionMessage = JsonConvert.SerializeObject(failure),
        ExceptionType = failure.GetType().FullName
      })
      { StatusCode = 403 };
    }
  }
}
