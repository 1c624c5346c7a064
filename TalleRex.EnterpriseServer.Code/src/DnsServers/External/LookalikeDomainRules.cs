using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// One reason a name looks like a target domain. Score: how strongly it points at impersonation (see
    /// LookalikeDomainService.RiskOf: 4 or more is a warning, 3 a warning only against the organization's own domain).
    /// </summary>
    internal sealed class LookalikeSignal
    {
        public LookalikeSignalKind Kind { get; init; }
        public int Score { get; init; }
        public string Reason { get; init; } = string.Empty;
    }

    /// <summary>
    /// The name comparisons of the look-alike check: a registrable domain against one target (an organization domain or
    /// a trusted vendor's), label by label.
    /// </summary>
    internal static class LookalikeDomainRules
    {
        /// <summary>Characters that read as others: "rn" as "m", "0" as "o", "1" and "i" as "l", ...</summary>
        private static readonly (string From, string To)[] Homoglyphs =
        {
            ("rn", "m"), ("vv", "w"), ("cl", "d"), ("0", "o"), ("1", "l"), ("i", "l"), ("3", "e"), ("5", "s"), ("8", "b"), ("@", "a")
        };

        /// <summary>
        /// The first label and the suffix under it ("example" and "co.uk" for "example.co.uk"); null for a name
        /// with no dot or an empty part.
        /// </summary>
        public static (string Label, string Suffix)? Split(string registrable)
        {
            string name = (registrable ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            int dot = name.IndexOf('.');
            if (dot <= 0 || dot == name.Length - 1)
            {
                return null;
            }
            return (name.Substring(0, dot), name.Substring(dot + 1));
        }

        /// <summary>
        /// The signals by which host (whose registrable domain is registrable) imitates target; null when there are none
        /// or when it is the target itself.
        /// </summary>
        public static LookalikeMatch Compare(string host, string registrable, string target, bool isOrganizationDomain)
        {
            var name = Split(registrable);
            var wanted = Split(target);
            if (name == null || wanted == null || string.Equals(registrable, target, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string label = name.Value.Label;
            string suffix = name.Value.Suffix;
            string targetLabel = wanted.Value.Label;
            string targetSuffix = wanted.Value.Suffix;
            List<LookalikeSignal> signals = new List<LookalikeSignal>();

            if (label != targetLabel && Fold(label) == Fold(targetLabel))
            {
                signals.Add(new LookalikeSignal { Kind = LookalikeSignalKind.Homoglyph, Score = 5,
                    Reason = $"'{label}' reads as '{targetLabel}' (look-alike characters)" });
            }
            // The target's name as a label of the host outside its registrable part: "contoso.com.evil.net".
            string[] hostLabels = (host ?? string.Empty).ToLowerInvariant().TrimEnd('.').Split('.');
            int own = registrable.Split('.').Length;
            if (hostLabels.Take(Math.Max(0, hostLabels.Length - own)).Any(l => l == targetLabel || l.Split('-').Contains(targetLabel)))
            {
                signals.Add(new LookalikeSignal { Kind = LookalikeSignalKind.EmbeddedTarget, Score = 4,
                    Reason = $"'{targetLabel}' appears in the host name in front of another domain" });
            }
            if (label != targetLabel && targetLabel.Length >= 4 && label.Contains(targetLabel, StringComparison.Ordinal))
            {
                signals.Add(new LookalikeSignal { Kind = LookalikeSignalKind.AddedWord, Score = 3,
                    Reason = $"'{label}' is '{targetLabel}' with a word added" });
            }
            if (label == targetLabel && suffix != targetSuffix)
            {
                signals.Add(new LookalikeSignal { Kind = LookalikeSignalKind.TldSwap, Score = 3,
                    Reason = $"same name as {target} under another suffix (.{suffix})" });
            }
            int distance = label == targetLabel ? 0 : Distance(label, targetLabel);
            if (distance == 1 && targetLabel.Length >= 4)
            {
                signals.Add(new LookalikeSignal { Kind = LookalikeSignalKind.EditDistance1, Score = 3,
                    Reason = $"'{label}' is one character away from '{targetLabel}'" });
            }
            else if (distance == 2 && targetLabel.Length >= 6)
            {
                signals.Add(new LookalikeSignal { Kind = LookalikeSignalKind.EditDistance2, Score = 2,
                    Reason = $"'{label}' is two characters away from '{targetLabel}'" });
            }

            if (signals.Count == 0)
            {
                return null;
            }
            return new LookalikeMatch { Target = target, IsOrganizationDomain = isOrganizationDomain, Signals = signals };
        }

        private static string Fold(string label)
        {
            StringBuilder text = new StringBuilder(label);
            foreach (var (from, to) in Homoglyphs)
            {
                text.Replace(from, to);
            }
            return text.ToString().Replace("-", string.Empty);
        }

        /// <summary>Damerau-Levenshtein distance (optimal string alignment): a swap of two neighbours counts once.</summary>
        private static int Distance(string a, string b)
        {
            int[,] d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
            {
                for (int j = 1; j <= b.Length; j++)
                {
                    int cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                    if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1])
                    {
                        d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + 1);
                    }
                }
            }
            return d[a.Length, b.Length];
        }
    }
}
