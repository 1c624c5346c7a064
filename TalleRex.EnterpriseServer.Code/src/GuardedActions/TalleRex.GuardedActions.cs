/*
 * Holds the data carried around a guarded action: the request with its caller and target, the
 * decision and the outcome, the retention settings and counts, and static helpers for target
 * identities. Identity joins a target's parameter values into one newline-separated string. Alias
 * maps a single string value through a list of alias rules. Hash turns an identity into a
 * case-insensitive SHA-256 key, which the request exposes as TargetHash, and ForDisplay renders an
 * identity on one bounded line. Normalize clamps retention windows and the batch size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    public sealed record GuardedActionRequest(
        int ItemId,
        string Action,
        ActionTier Tier,
        string? BotPolicyKey,
        string? TargetIdentity,
        bool ReadOnlyTenantGate,
        string? Reverses,
        int? ApprovalId,
        int? TicketId,
        GuardedActionCaller Caller)
    {
        /// <summary>
        /// TargetIdentity must be non-null before this is read, because Hash calls Trim on it.
        /// </summary>
        public string TargetHash => GuardedActionTargets.Hash(TargetIdentity!);
    }

    public sealed record GuardedActionCaller(
        int UserId,
        string Name,
        string Channel,
        string? ClientId)
    {
        /// <summary>
        /// For example, channel "api" and user 42 give "api:42".
        /// </summary>
        public string Label => $"{Channel}:{UserId}";
    }

    public sealed record ApprovalMessageFacts(
        string Sender,
        string? Subject,
        int? RecipientCount,
        string Type,
        IReadOnlyList<string>? Recipients);

    public static class GuardedActionTargets
    {
        public const int MaxStoredLength = 4000;
        /// <summary>
        /// Parts keep input order and are joined with "\n", and a null value still takes its slot
        /// as an empty part. Strings are matched before IEnumerable, so a string is never split
        /// into characters.
        /// </summary>
        public static string Identity(IEnumerable<object?> values)
        {
            var parts = new List<string>();
            foreach (var raw in values)
            {
                switch (raw)
                {
                    case null:
                        parts.Add(string.Empty);
                        break;
                    case string text:
                        parts.Add(text.Trim());
                        break;
                    case IEnumerable collection:
                        // Collection items are trimmed, blanks are dropped, case-insensitive
                        // duplicates keep their first spelling, and the rest are sorted, so ["b ",
                        // "A", "a", null] becomes "A,b" whatever the input order.
                        parts.Add(string.Join(",", collection.Cast<object?>().Select(i => Convert.ToString(i, CultureInfo.InvariantCulture)?.Trim() ?? string.Empty)
                            .Where(i => i.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(i => i, StringComparer.OrdinalIgnoreCase)));
                        break;
                    default:
                        parts.Add(Convert.ToString(raw, CultureInfo.InvariantCulture)?.Trim() ?? string.Empty);
                        break;
                }
            }
            return string.Join("\n", parts);
        }
        /// <summary>
        /// Each rule has the form "parameter:from=to". The parameter name must match exactly and
        /// "from" is compared case-insensitively against the trimmed value, so "mode:Hard=purge"
        /// turns " hard " into "purge". The first matching rule wins. Non-string values come back
        /// untouched, and a null value is compared as empty.
        /// </summary>
        public static object? Alias(IEnumerable<string>? aliases, string parameter, object? value)
        {
            if (aliases == null || (value != null && value is not string))
                return value;
            var current = (value as string ?? string.Empty).Trim();
            foreach (var alias in aliases)
            {
                var name = alias.IndexOf(':');
                var equals = alias.IndexOf('=');
                // The first '=' must come after the first ':', and the parameter name must not be
                // empty, or the rule is skipped.
                if (name > 0 && equals >= name &&
                    string.Equals(alias.Substring(0, name), parameter, StringComparison.Ordinal) &&
                    string.Equals(alias.Substring(name + 1, equals - name - 1).Trim(), current, StringComparison.OrdinalIgnoreCase))
                    return alias.Substring(equals + 1).Trim();
            }
            return value;
        }
        public static string ForDisplay(string identity, int maxLength = 500)
        {
            if (string.IsNullOrEmpty(identity))
                return string.Empty;
            // The input is cut to twice maxLength before scanning, which bounds the work done on
            // very long identities.
            var bounded = identity.Length > maxLength * 2 ? identity.Substring(0, maxLength * 2) : identity;
            var builder = new StringBuilder(bounded.Length);
            var newLine = false;
            foreach (var character in bounded)
            {
                // A run of CR and LF characters collapses into a single " | ", so "a\r\nb" shows
                // as "a | b".
                if (character is '\n' or '\r')
                {
                    if (!newLine)
                        builder.Append(" | ");
                    newLine = true;
                    continue;
                }

                newLine = false;
                builder.Append(char.IsControl(character) ? ' ' : character);
            }

            var display = builder.ToString().Trim();
            // A truncated result is maxLength - 1 characters plus the ellipsis, so it never
            // exceeds maxLength.
            return display.Length <= maxLength ? display : display.Substring(0, maxLength - 1) + "…";
        }
        /// <summary>
        /// True for an identity made only of separators and whitespace, such as the "\n\n" that
        /// Identity gives for three nulls.
        /// </summary>
        public static bool IsEmpty(string identity) => identity.Replace("\n", string.Empty).Trim().Length == 0;
        public static string Hash(string identity) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(identity.Trim().ToLowerInvariant())));
    }

    public sealed class GuardedActionDecision
    {
        public bool Allowed { get; init; }
        public GuardedActionRefusal? Refusal { get; init; }
        public string? Message { get; init; }
        public bool AlreadyDone { get; init; }
        public int? ExecutionId { get; init; }
        public int? ApprovalId { get; init; }
        /// <summary>
        /// Only the refusal fields are set, so AlreadyDone, ExecutionId and ApprovalId keep their
        /// defaults.
        /// </summary>
        public static GuardedActionDecision Refuse(GuardedActionRefusal refusal, string message) =>
            new GuardedActionDecision { Allowed = false, Refusal = refusal, Message = message };
    }

    public sealed class GuardedActionOutcome
    {
        public bool Succeeded { get; init; }
        public string? Result { get; init; }
        public string? BeforeState { get; init; }
        public Exception? Error { get; init; }
    }

    public sealed record GuardedActionRetentionOptions(int FailedDays, int SucceededDays, int BatchSize)
    {
        public const int DefaultFailedDays = 90;
        public const int DefaultSucceededDays = 180;
        public const int MaxSucceededDays = 180;
        public const int DefaultBatchSize = 500;
        public const int MinBatchSize = 50;
        public const int MaxBatchSize = 5000;

        // Ratchet, not default: a configured succeeded window is capped at the settled
        // standard. The failed window is left to the operator; a silent or non-positive
        // value takes the default.
        public static GuardedActionRetentionOptions Normalize(int failedDays, int succeededDays, int batchSize) =>
            new(
                failedDays > 0 ? failedDays : DefaultFailedDays,
                succeededDays > 0 ? Math.Min(succeededDays, MaxSucceededDays) : MaxSucceededDays,
                batchSize <= 0 ? DefaultBatchSize : Math.Clamp(batchSize, MinBatchSize, MaxBatchSize));
    }

    public sealed class GuardedActionRetentionResult
    {
        public Dictionary<GuardedActionExecutionStatus, int> ExecutionsRemoved { get; } = new();
        /// <summary>
        /// Sums the per-status counts, so it is 0 until statuses are recorded.
        /// </summary>
        public int ExecutionsRemovedTotal => ExecutionsRemoved.Values.Sum();
        public int ApprovalsRemoved { get; set; }
        public int InvestigationsRemoved { get; set; }
        public bool MoreDue { get; set; }
    }
}
