/*
 * Describes one lookalike match (the target domain, whether it is an organization domain, and the
 * signals found) and scores it by its strongest signal, alongside a fixed list of widely used
 * vendor and service domains.
 */
using System;
using System.Linq;
using ARSoft.Tools.Net;
using ARSoft.Tools.Net.Dns;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    internal sealed class LookalikeMatch
    {
        public string Target { get; init; } = string.Empty;
        public bool IsOrganizationDomain { get; init; }
        public global::System.Collections.Generic.IReadOnlyList<LookalikeSignal> Signals { get; init; } = Array.Empty<LookalikeSignal>();
        /// <summary>
        /// Enumerable.Max throws on an empty sequence, so no signals gives a score of 0; signals
        /// scoring 3 and 7 give 7, not 10.
        /// </summary>
        public int Score => Signals.Count == 0 ? 0 : Signals.Max(s => s.Score);
    }

    /// <summary>
    /// Domains of widely used vendors and services.
    /// </summary>
    internal static class TrustedVendorDomains
    {
        /// <summary>
        /// Holds registrable domains only, with no subdomains.
        /// </summary>
        public static readonly global::System.Collections.Generic.IReadOnlyList<string> All = new[]
        {
            "microsoft.com", "microsoftonline.com", "office.com", "office365.com", "outlook.com",
            "live.com", "sharepoint.com", "onedrive.com", "docusign.com", "docusign.net",
            "adobe.com", "dropbox.com", "box.com", "zoom.us", "google.com", "apple.com", "amazon.com",
            "linkedin.com", "paypal.com", "intuit.com", "quickbooks.com", "adp.com", "paychex.com",
            "gusto.com", "stripe.com", "bankofamerica.com", "chase.com", "wellsfargo.com", "citi.com",
            "americanexpress.com", "fedex.com", "dhl.com", "usps.com"
        };
    }
}
