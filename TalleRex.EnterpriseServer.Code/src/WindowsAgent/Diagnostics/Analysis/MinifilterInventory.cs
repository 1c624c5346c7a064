using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// Reads the minifilter inventory that the agent collects. It names the file-system filter
    /// drivers that did not come from Windows. The third-party filter stack takes part in every
    /// file operation on the machine, so a reported failure is checked against what that stack
    /// holds. This class reads the raw <c>devices.json</c> document and nothing else.
    /// </summary>
    public static class MinifilterInventory
    {
        /// <summary>The inventory document's leaf name in a bundle.</summary>
        public const string DevicesLeafName = "devices.json";

        /// <summary>Filters named at most this many times on one line; the rest are summarised.</summary>
        public const int MaxListed = 8;

        /// <summary>
        /// The file-system filter drivers that ship with Windows. Any filter that is not in this
        /// set is named as not from Windows.
        /// </summary>
        private static readonly HashSet<string> WindowsFilters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "AppvStrm", "AppvVemgr", "AppvVfs", "applockerfltr", "bfs", "bindflt", "CimFS",
            "CldFlt", "Dedup", "DfsDriver", "DfsrRo", "FileCrypt", "FileInfo", "Filetrace",
            "FsDepends", "gameflt", "iorate", "luafv", "MsSecFlt", "npsvctrig", "PEAUTH",
            "PrjFlt", "SecureFilter", "storqosflt", "UCPD", "UevAgentDriver", "UnionFS", "wcifs",
            "wcnfs", "WdFilter", "WIMMount", "Wof", "wtd"
        };

        /// <summary>
        /// The enabled non-Windows filters that the inventory records, one display string each.
        /// Returns null when the document is absent or unreadable, or when its minifilter section
        /// was not available. In that case nothing is claimed.
        /// </summary>
        public static IReadOnlyList<string> NonWindowsFilters(string devicesJson)
        {
            if (string.IsNullOrWhiteSpace(devicesJson))
            {
                return null;
            }
            JObject document;
            try
            {
                // Malformed JSON counts as no inventory, so the caller makes no claim either way.
                document = JObject.Parse(devicesJson);
            }
            catch (Exception)
            {
                return null;
            }

            JObject filters = document["minifilters"] as JObject;
            // Only an explicit "available" counts. A missing or unknown availability would make an
            // empty list read as "none", which the data cannot support.
            if (filters == null || !string.Equals((string)filters["availability"], "available", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            List<string> described = new List<string>();
            // When items is missing, the result is an empty list. The section said it was
            // available, so the result is "none" and not null.
            JArray items = filters["items"] as JArray ?? new JArray();
            foreach (JObject item in items.OfType<JObject>())
            {
                string name = (string)item["name"];
                string altitude = (string)item["altitude"];
                // An entry with no altitude is skipped, along with disabled and Windows filters.
                // Only the remaining filters are named.
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(altitude)
                    || string.Equals((string)item["startType"], "disabled", StringComparison.OrdinalIgnoreCase)
                    || WindowsFilters.Contains(name))
                {
                    continue;
                }
                string display = (string)item["displayName"];
                // Display names starting with "@" are resource references, not readable text.
                // Those, and names equal to the filter name, are left out of the label.
                string label = string.IsNullOrWhiteSpace(display) || display.StartsWith("@", StringComparison.Ordinal)
                    || string.Equals(display, name, StringComparison.OrdinalIgnoreCase)
                    ? string.Empty
                    : display + ", ";
                // Example: name "abc" with display "Abc Filter" and altitude " 320000 " gives "abc
                // (Abc Filter, altitude 320000)".
                described.Add(name + " (" + label + "altitude " + altitude.Trim() + ")");
            }
            return described;
        }

        /// <summary>
        /// One line for the infrastructure summary, or null when the inventory had nothing to
        /// check against.
        /// </summary>
        public static string Describe(IReadOnlyList<string> filters)
        {
            if (filters == null)
            {
                return null;
            }
            // An empty list is a real result, "none". This is distinct from null, which means the
            // inventory could not be checked.
            if (filters.Count == 0)
            {
                return "file-system minifilters not from Windows: none";
            }
            string listed = string.Join(", ", filters.Take(MaxListed));
            return "file-system minifilters not from Windows: " + listed
                + (filters.Count > MaxListed
                    ? " and " + (filters.Count - MaxListed).ToString(CultureInfo.InvariantCulture) + " more"
                    : string.Empty);
        }
    }
}
