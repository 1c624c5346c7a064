/*
 * Describes one mail route by its owner, type, smart-host authentication, TLS requirement, port
 * and size limit. Its destinations are stored as one comma-separated Route string. The two
 * destination properties parse that string on every read, and CompareDestinations uses the
 * port-free form to test whether another destination list names the same hosts.
 */
using System;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;

// ReSharper disable once CheckNamespace
namespace TalleRex.CoreEnterpriseServer.Base.EmailSecurity
{
    [Serializable]
    public class EmailSecurityRoute
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Route { get; set; }
        public int UserID { get; set; }
        public string Username { get; set; }

        public EmailSecurityType RouteType { get; set; }
        public AuthMechanisms SmartHostAuthMechanism { get; set; }

        public bool RequireTls { get; set; }
        public string AuthUsername { get; set; }
        public string AuthPassword { get; set; }
        public int Port { get; set; }
        public int MaxMessageSize { get; set; }
        public string[] Destinations
        {
            get
            {
                if (string.IsNullOrEmpty(Route))
                {
                    return null;
                }

                // Entries are lower-cased and duplicates dropped, but they are not trimmed, so "a,
                // a" yields two entries, "a" and " a".
                return Route
                    .Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => r.ToLower())
                    .Distinct()
                    .ToArray();
            }
        }

        public string[] DestinationsWithoutPort
        {
            get
            {
                if (string.IsNullOrEmpty(Route))
                {
                    return null;
                }

                // Only the text before the first colon is kept, so "A:25,a" gives the single entry
                // "a".
                return Route
                    .Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => r.ToLower().Split(':')[0])
                    .Distinct()
                    .ToArray();
            }
        }

        public bool CompareDestinations(string[] destinations)
        {
            var src = DestinationsWithoutPort;
            if (src == null)
            {
                return destinations == null;
            }

            if (destinations == null)
            {
                return false;
            }

            var dest = destinations
                .Select(r => r.ToLower().Split(':')[0])
                .Distinct()
                .ToArray();

            // Both arrays hold distinct values, so equal length plus every source entry being
            // found in dest means the two sets are equal. Order, case and ports are ignored, and
            // two null lists count as equal.
            if (src.Length != dest.Length)
            {
                return false;
            }

            return src.All(s1 => dest.Any(s2 => s1 == s2));
        }
    }
}
