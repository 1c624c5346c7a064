// Stand-in for the Nager.PublicSuffix package, which no registry serves: the members TalleRex.EnterpriseServer.Code calls (TldRule, TldRuleDivision,
// DomainParser.Parse, DomainInfo.RegistrableDomain, ParseException). The matching follows the
// Public Suffix List's own algorithm (publicsuffix.org/list): the exception rule wins, else the longest matching rule,
// else "*" (the last label); the registrable domain is the public suffix plus one label.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nager.PublicSuffix
{
    /// <summary>The section of the list a rule comes from.</summary>
    public enum TldRuleDivision
    {
        Unknown = 0,
        ICANN = 1,
        Private = 2
    }

    /// <summary>One line of the list: "com", "co.uk", "*.ck" (wildcard) or "!www.ck" (exception).</summary>
    public class TldRule
    {
        /// <summary>Throws ArgumentException for a pattern that is no rule (empty, empty labels, a misplaced *).</summary>
        public TldRule(string ruleData, TldRuleDivision division = TldRuleDivision.Unknown)
        {
            if (string.IsNullOrWhiteSpace(ruleData))
            {
                throw new ArgumentException("A rule is required.", nameof(ruleData));
            }
            string data = ruleData.Trim().ToLowerInvariant();
            bool exception = data.StartsWith("!", StringComparison.Ordinal);
            if (exception)
            {
                data = data.Substring(1);
            }
            string[] labels = data.Split('.');
            if (labels.Any(l => l.Length == 0 || l.Any(char.IsWhiteSpace) || l.StartsWith("!", StringComparison.Ordinal)))
            {
                throw new ArgumentException($"'{ruleData}' is not a rule.", nameof(ruleData));
            }
            if (labels.Any(l => l.Contains('*') && l != "*") || (exception && labels.Contains("*")))
            {
                throw new ArgumentException($"'{ruleData}' has a wildcard that is not a whole label.", nameof(ruleData));
            }
            Name = data;
            Division = division;
            Type = exception ? TldRuleType.WildcardException : labels.Contains("*") ? TldRuleType.Wildcard : TldRuleType.Normal;
            LabelCount = labels.Length;
            Labels = labels;
        }

        /// <summary>The rule without its leading "!".</summary>
        public string Name { get; }

        public TldRuleType Type { get; }

        public TldRuleDivision Division { get; }

        public int LabelCount { get; }

        internal string[] Labels { get; }

        public override string ToString() => (Type == TldRuleType.WildcardException ? "!" : string.Empty) + Name;
    }

    public enum TldRuleType
    {
        Normal,
        Wildcard,
        WildcardException
    }

    /// <summary>A name split at its public suffix.</summary>
    public class DomainInfo
    {
        public DomainInfo(string registrableDomain, TldRule rule)
        {
            RegistrableDomain = registrableDomain;
            TldRule = rule;
        }

        /// <summary>The public suffix plus one label: "example.co.uk" for "www.example.co.uk".</summary>
        public string RegistrableDomain { get; }

        /// <summary>The rule that decided the suffix; null when the default rule "*" did.</summary>
        public TldRule TldRule { get; }
    }

    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }

    /// <summary>Finds the public suffix and registrable domain of names against a set of rules.</summary>
    public class DomainParser
    {
        private readonly Dictionary<string, List<TldRule>> _rulesByLastLabel = new Dictionary<string, List<TldRule>>(StringComparer.Ordinal);

        public DomainParser(IEnumerable<TldRule> rules)
        {
            foreach (TldRule rule in rules ?? Enumerable.Empty<TldRule>())
            {
                string last = rule.Labels[rule.Labels.Length - 1];
                if (!_rulesByLastLabel.TryGetValue(last, out List<TldRule> list))
                {
                    list = new List<TldRule>();
                    _rulesByLastLabel[last] = list;
                }
                list.Add(rule);
            }
        }

        /// <summary>
        /// Throws ParseException for a name that is no domain (empty, empty labels) and for a name that is itself a
        /// public suffix, which has no registrable domain.
        /// </summary>
        public DomainInfo Parse(string domain)
        {
            string name = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            string[] labels = name.Split('.');
            if (name.Length == 0 || labels.Any(l => l.Length == 0 || l.Any(char.IsWhiteSpace)))
            {
                throw new ParseException($"'{domain}' is not a domain name.");
            }
            TldRule prevailing = null;
            int suffixLabels = 1;
            if (_rulesByLastLabel.TryGetValue(labels[labels.Length - 1], out List<TldRule> candidates))
            {
                List<TldRule> matching = candidates.Where(r => Matches(r, labels)).ToList();
                prevailing = matching.FirstOrDefault(r => r.Type == TldRuleType.WildcardException)
                    ?? matching.OrderByDescending(r => r.LabelCount).FirstOrDefault();
                if (prevailing != null)
                {
                    suffixLabels = prevailing.Type == TldRuleType.WildcardException ? prevailing.LabelCount - 1 : prevailing.LabelCount;
                }
            }
            if (labels.Length <= suffixLabels)
            {
                throw new ParseException($"'{domain}' is a public suffix, so it has no registrable domain.");
            }
            return new DomainInfo(string.Join(".", labels.Skip(labels.Length - suffixLabels - 1)), prevailing);
        }

        private static bool Matches(TldRule rule, string[] labels)
        {
            if (rule.LabelCount > labels.Length)
            {
                return false;
            }
            for (int i = 1; i <= rule.LabelCount; i++)
            {
                string r = rule.Labels[rule.LabelCount - i];
                if (r != "*" && r != labels[labels.Length - i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
