using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery
{
    /// <summary>
    /// One detection rule: a list of OR-alternatives, each alternative a list of
    /// AND-terms. Example "ransom* + encrypt*" parses to a single clause with two
    /// wildcard terms; "invoice or payment" parses to two single-term clauses.
    /// </summary>
    public class PstSearchKeywordRule
    {
        /// <summary>
        /// The list is stored by reference, not copied.
        /// </summary>
        public PstSearchKeywordRule(List<List<string>> orClauses)
        {
            OrClauses = orClauses;
        }

        public List<List<string>> OrClauses { get; }
    }

    /// <summary>
    /// Parses one-line keyword rules into match rules. Grammar: one rule per
    /// line; " or " separates alternatives; within an alternative, "+" joins
    /// AND terms; "*" is a wildcard matching zero or more characters.
    /// </summary>
    public static class PstSearchKeywordRuleParser
    {
        /// <summary>
        /// " or " needs whitespace on both sides, so "order" or "information" is never split.
        /// </summary>
        private static readonly Regex OrSplitRegex = new Regex(
            @"\s+or\s+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Spaces around "+" are optional, so "a+b" and "a + b" both give two terms.
        /// </summary>
        private static readonly Regex AndSplitRegex = new Regex(
            @"\s*\+\s*", RegexOptions.Compiled);

        /// <summary>
        /// Parses one rule per non-blank line. Blank lines are skipped, so an
        /// empty rule list means "no keyword filter" for the caller — the same
        /// convention the sender/recipient filters use.
        /// </summary>
        public static List<PstSearchKeywordRule> Parse(IEnumerable<string> lines)
        {
            List<PstSearchKeywordRule> rules = new List<PstSearchKeywordRule>();

            if (lines == null)
            {
                return rules;
            }

            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                // Trimming first stops a leading or trailing space from becoming part of a term.
                string[] orAlternatives = OrSplitRegex.Split(line.Trim());
                List<List<string>> clauses = new List<List<string>>();

                foreach (string alternative in orAlternatives)
                {
                    // Empty terms are dropped, so "ransom +" gives the single term "ransom".
                    List<string> terms = AndSplitRegex.Split(alternative)
                        .Select(term => term.Trim())
                        .Where(term => term.Length > 0)
                        .ToList();

                    // An alternative with no terms is left out, since it would otherwise match
                    // everything.
                    if (terms.Count > 0)
                    {
                        clauses.Add(terms);
                    }
                }

                // A line that yields no clauses adds no rule, so it cannot switch the filter into
                // match-everything mode.
                if (clauses.Count > 0)
                {
                    rules.Add(new PstSearchKeywordRule(clauses));
                }
            }

            return rules;
        }

        /// <summary>
        /// True when the subject or body matches at least one rule — a rule
        /// matching when ANY of its OR-clauses has ALL of its terms present.
        /// Matching is case-insensitive and Contains-based for each wildcard
        /// segment, so "ransom" also fires on "ransomware". An empty rule list
        /// matches everything ("no keyword filter").
        /// </summary>
        public static bool IsMatch(string subject, string body, IReadOnlyList<PstSearchKeywordRule> rules)
        {
            // No rules means no keyword filter, matching the sender and recipient convention.
            if (rules == null || rules.Count == 0)
            {
                return true;
            }

            // The space between subject and body stops a term from matching across the join, e.g.
            // subject "ran" and body "som" do not give "ransom".
            string haystack = (subject ?? string.Empty) + " " + (body ?? string.Empty);

            foreach (PstSearchKeywordRule rule in rules)
            {
                foreach (List<string> clause in rule.OrClauses)
                {
                    // Each clause starts as true and is cleared by the first term that does not
                    // match; the remaining terms are skipped.
                    bool allTermsMatch = true;

                    foreach (string term in clause)
                    {
                        if (!IsWildcardMatch(haystack, term))
                        {
                            allTermsMatch = false;
                            break;
                        }
                    }

                    // The first fully matched clause of any rule ends the search.
                    if (allTermsMatch)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive wildcard containment: the "*"-delimited segments must
        /// occur in order with "*" standing for any run of characters (including
        /// none). A term with no "*" degenerates to plain Contains.
        /// </summary>
        public static bool IsWildcardMatch(string text, string term)
        {
            // Each segment is escaped so characters such as "." or "(" in a term are matched
            // literally, with only "*" acting as a wildcard.
            IEnumerable<string> parts = term.Split('*').Select(Regex.Escape);
            // "ran*ware" becomes "^.*ran.*ware.*$", which requires "ran" to appear before "ware".
            string pattern = "^.*" + string.Join(".*", parts) + ".*$";

            // Singleline lets ".*" span line breaks in a body, so segments on different lines
            // still match.
            return Regex.IsMatch(text ?? string.Empty, pattern,
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
