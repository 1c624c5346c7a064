using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// Mail authentication of a domain (IDomainMailAuthService). Holds so far the organisational-domain heuristic that
    /// the Public Suffix List paths fall back on when the list cannot answer.
    /// </summary>
    public partial class DomainMailAuthService
    {
        /// <summary>Second-level labels under which a country code registers names ("example.co.uk").</summary>
        private static readonly string[] CommonSecondLevels = { "co", "com", "net", "org", "gov", "edu", "ac", "or", "ne", "go" };

        /// <summary>
        /// The organisational domain without the list: the last two labels, or three when the last is a two-letter
        /// country code under a common second level ("mail.example.co.uk" gives "example.co.uk").
        /// </summary>
        public static string OrganisationalDomain(string domain)
        {
            string name = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            string[] labels = name.Split('.');
            if (labels.Length <= 2)
            {
                return name;
            }
            int take = labels[^1].Length == 2 && CommonSecondLevels.Contains(labels[^2]) ? 3 : 2;
            return string.Join(".", labels.Skip(labels.Length - take));
        }
    }
}
