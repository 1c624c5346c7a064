using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

#nullable enable

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Turns the issue list of a status evaluation into the JSON text stored on
    /// <c>UserRoleStatus.StatusIssues</c>, and back again. A stored value that is not a JSON array
    /// deserializes as an empty list.
    /// </summary>
    public static class UserRoleStatusSerializer
    {
        /// <summary>
        /// Serializes the issues; null entries are skipped.
        /// </summary>
        public static string? SerializeIssues(IEnumerable<UserRoleIssue> issues)
        {
            // A null sequence is treated as empty, so this always returns a JSON array, "[]" for
            // none, never null.
            var list = (issues ?? Enumerable.Empty<UserRoleIssue>()).Where(i => i != null).ToArray();
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Deserializes the stored issue list: an object becomes an issue, a string becomes a description-only
        /// issue, any other element is skipped.
        /// </summary>
        public static List<UserRoleIssue> DeserializeIssues(string? json)
        {
            var result = new List<UserRoleIssue>();
            // Malformed JSON, a non-array root or blank input all yield no elements, so the result
            // is an empty list rather than an exception.
            foreach (var element in ReadArray(json))
            {
                var issue = ReadIssue(element);
                if (issue != null)
                {
                    result.Add(issue);
                }
            }

            return result;
        }

        /// <summary>
        /// Serializes the warnings; null for none. Persisted on the status so the check card keeps showing the
        /// reasons after a reload, not only while evaluating.
        /// </summary>
        public static string? SerializeWarnings(IEnumerable<string> warnings)
        {
            var list = (warnings ?? Enumerable.Empty<string>()).Where(w => !string.IsNullOrWhiteSpace(w)).ToArray();
            // Unlike the issues, no warnings give null rather than "[]", so an empty set is stored
            // as no value.
            return list.Length == 0 ? null : JsonConvert.SerializeObject(list);
        }

        /// <summary>Deserializes the warnings; null or blank JSON gives an empty list.</summary>
        public static List<string> DeserializeWarnings(string? json)
        {
            return ReadArray(json)
                .Select(e => e.Type == JTokenType.String ? (string?)e : null)
                .Where(w => !string.IsNullOrWhiteSpace(w))
                .Select(w => w!)
                .ToList();
        }

        /// <summary>
        /// Never throws: any element that cannot be read becomes null and is skipped by the caller.
        /// </summary>
        private static UserRoleIssue? ReadIssue(JToken element)
        {
            try
            {
                switch (element.Type)
                {
                    case JTokenType.Object:
                        var issue = element.ToObject<UserRoleIssue>();
                        if (issue == null)
                        {
                            return null;
                        }

                        // Callers can rely on RoleNames being non-null even when the stored object
                        // lacked it or held null.
                        issue.RoleNames ??= new string[] { };
                        return issue;
                    case JTokenType.String:
                        var description = (string?)element;
                        return string.IsNullOrWhiteSpace(description) ? null : new UserRoleIssue { Description = description };
                    default:
                        return null;
                }
            }
            catch (global::System.Exception)
            {
                try
                {
                    // an object that doesn't map onto an issue - keep its description only
                    var description = (element as JObject)?["Description"]?.Value<string>();
                    return string.IsNullOrWhiteSpace(description) ? null : new UserRoleIssue { Description = description };
                }
                catch (global::System.Exception)
                {
                    return null;
                }
            }
        }

        private static IEnumerable<JToken> ReadArray(string? json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return Enumerable.Empty<JToken>();
            }

            try
            {
                // The array is copied into a list so the parsed tokens are enumerated once, with
                // parse errors caught here rather than during later enumeration.
                return JToken.Parse(json!) is JArray array ? array.ToList() : (IEnumerable<JToken>)Enumerable.Empty<JToken>();
            }
            catch (global::System.Exception)
            {
                // malformed JSON
                return Enumerable.Empty<JToken>();
            }
        }
    }
}
