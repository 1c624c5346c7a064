/*
 * Turns an email routing profile, the tenant's Exchange Online inbound connectors and the gateway
 * IPs into per-connector descriptions and a list of bypass findings. Apply resets the profile's
 * output lists and describes every non-null connector. It only goes on to findings when the
 * profile is marked as protected by the email security service. For those domains it adds MX
 * findings from the already computed MX comparison, then gateway connector findings, and last a
 * Direct Send finding whose condition depends on the gateway checks. The profile must already
 * carry its expected and live MX hosts, route flags and Direct Send state, because every finding
 * is read from those fields.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Code.DomainsReport;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    internal static class EmailRoutingBypassAnalyzer
    {
        /// <summary>
        /// Host name ending checked against live MX hosts to tell mail delivered straight to
        /// Exchange Online apart from mail sent to the gateway.
        /// </summary>
        private const string ExchangeOnlineMxSuffix = ".mail.protection.outlook.com";

        /// <summary>
        /// Overwrites ConnectorDetails, BypassFindings and GatewayIps, so a second call replaces
        /// earlier results instead of appending. A null connector collection means no connector
        /// details are written and the gateway and Direct Send checks are skipped, while MX
        /// findings still run for protected domains.
        /// </summary>
        public static void Apply(
            EmailRoutingProfile profile,
            IReadOnlyCollection<ExchangeOnlineInboundConnector> connectors,
            IReadOnlyCollection<string> gatewayIps)
        {
            profile.ConnectorDetails = new List<EmailRoutingConnector>();
            profile.BypassFindings = new List<EmailRoutingBypassFinding>();
            // Copied so the profile does not share the caller's collection; null becomes an empty
            // list.
            profile.GatewayIps = gatewayIps != null ? new List<string>(gatewayIps) : new List<string>();

            (ExchangeOnlineInboundConnector Connector, List<string> Missing)? gateway = null;
            if (connectors != null)
            {
                // The gateway connector is only searched for when there is at least one gateway
                // IP; otherwise gateway stays null and Describe marks no connector as the gateway
                // connector.
                gateway = gatewayIps != null && gatewayIps.Count > 0
                    ? GatewayConnectorRules.FindGatewayConnector(connectors, gatewayIps)
                    : null;

                foreach (ExchangeOnlineInboundConnector connector in connectors.Where(c => c != null))
                {
                    profile.ConnectorDetails.Add(Describe(connector, gatewayIps, gateway?.Connector));
                }
            }

            // Connector details are filled for every domain, but unprotected domains end here with
            // an empty findings list.
            if (!profile.SpamExpertsProtected)
            {
                return;
            }

            List<EmailRoutingBypassFinding> findings = profile.BypassFindings;
            AddMxFindings(profile, findings);

            bool hasGatewayConnector = false;
            // Gateway checks need a gateway route, a readable connector list and at least one
            // gateway IP; without them hasGatewayConnector stays false and only the Direct Send
            // check below can still add a finding.
            if (profile.GatewayRoute && connectors != null && gatewayIps != null && gatewayIps.Count > 0)
            {
                string gatewayList = string.Join(", ", gatewayIps);
                if (gateway is null)
                {
                    findings.Add(new EmailRoutingBypassFinding
                    {
                        Code = EmailRoutingBypassFindingCode.GatewayConnectorMissing,
                        IssueType = ConnectWiseDomainEmailSecurityConfigType.MailFlowConnector,
                        Message = "No enabled inbound connector accepts mail from the email security gateway (" + gatewayList + ").",
                        Remediation = "Create an inbound connector from the gateway IPs (" + gatewayList + ") to Exchange Online and restrict senders to them."
                    });
                }
                else
                {
                    ExchangeOnlineInboundConnector connector = gateway.Value.Connector;
                    List<string> missing = gateway.Value.Missing;
                    if (missing.Count > 0)
                    {
                        findings.Add(new EmailRoutingBypassFinding
                        {
                            Code = EmailRoutingBypassFindingCode.GatewayConnectorIpsMissing,
                            IssueType = ConnectWiseDomainEmailSecurityConfigType.MailFlowSenderIP,
                            Message = "Connector '" + connector.Name + "' is missing the gateway IPs " + string.Join(", ", missing) + " (expected " + gatewayList + ").",
                            Remediation = "Add " + string.Join(", ", missing) + " to the sender IPs of connector '" + connector.Name + "'."
                        });
                    }

                    // The three checks on the matched connector are independent, so one connector
                    // can yield an IP gap, a missing restriction and a filtering gap together.
                    if (connector.RestrictDomainsToIPAddresses != true)
                    {
                        findings.Add(new EmailRoutingBypassFinding
                        {
                            Code = EmailRoutingBypassFindingCode.GatewayConnectorNotRestricted,
                            Message = "Connector '" + connector.Name + "' does not restrict senders to its IP addresses, so mail sent straight to Exchange Online is accepted without passing the gateway.",
                            Remediation = "Turn on the sender IP restriction (RestrictDomainsToIPAddresses) of connector '" + connector.Name + "'."
                        });
                    }

                    IReadOnlyCollection<string> skipMissing = GatewayConnectorRules.SenderIpsMissingFromEnhancedFiltering(connector.SenderIPAddresses, connector.EFSkipIPs);
                    if (skipMissing.Count > 0)
                    {
                        findings.Add(new EmailRoutingBypassFinding
                        {
                            Code = EmailRoutingBypassFindingCode.GatewayEnhancedFilteringGap,
                            IssueType = ConnectWiseDomainEmailSecurityConfigType.MailFlowOriginationIP,
                            Message = "Enhanced Filtering of connector '" + connector.Name + "' does not skip the sender IPs " + string.Join(", ", skipMissing) + ", so Exchange Online judges the gateway instead of the real sender.",
                            Remediation = "Add " + string.Join(", ", skipMissing) + " to the Enhanced Filtering skip list of connector '" + connector.Name + "'."
                        });
                    }

                    // The connector counts as guarding the gateway path only when it covers every
                    // gateway IP and restricts senders; an Enhanced Filtering gap does not affect
                    // this flag. Example: all IPs covered but restriction off gives false, so an
                    // enabled Direct Send is still reported below.
                    hasGatewayConnector = missing.Count == 0 && connector.RestrictDomainsToIPAddresses == true;
                }
            }

            // Also fires for non-gateway routes or missing gateway IPs, where hasGatewayConnector
            // was never set, as long as Direct Send is on and connectors were read.
            if (profile.DirectSendEnabled == true && connectors != null && !hasGatewayConnector)
            {
                findings.Add(new EmailRoutingBypassFinding
                {
                    Code = EmailRoutingBypassFindingCode.DirectSendNotRestricted,
                    Message = "Direct Send is enabled for the organization and no connector restricts senders to the gateway, so mail can be delivered straight to Exchange Online.",
                    Remediation = "Restrict senders to the gateway IPs on the inbound connector, and turn Direct Send off unless a device needs it."
                });
            }
        }

        private static void AddMxFindings(EmailRoutingProfile profile, List<EmailRoutingBypassFinding> findings)
        {
            // No MX finding when either host list is empty, as after a failed live lookup, or when
            // MxMatchesRoute already holds; this is the same condition the profile service uses
            // for its mismatch note.
            if (profile.ExpectedMxHosts.Count == 0 || profile.LiveMxHosts.Count == 0 || profile.MxMatchesRoute)
            {
                return;
            }

            string expected = string.Join(", ", profile.ExpectedMxHosts);
            // Trailing dots are removed and case is ignored, so a live host such as
            // example-com.mail.protection.outlook.com. still counts as Exchange Online.
            List<string> exchange = profile.LiveMxHosts
                .Where(h => h.TrimEnd('.').EndsWith(ExchangeOnlineMxSuffix, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // The specific finding names only the Exchange Online hosts; the general mismatch
            // below lists every live host.
            if (exchange.Count > 0)
            {
                findings.Add(new EmailRoutingBypassFinding
                {
                    Code = EmailRoutingBypassFindingCode.MxPointsAtExchangeOnline,
                    IssueType = ConnectWiseDomainEmailSecurityConfigType.MailFlowMXDomian,
                    Message = "The live MX record points straight at Exchange Online (" + string.Join(", ", exchange) + ") although the route expects " + expected + "; mail skips the gateway.",
                    Remediation = "Change the MX records of " + profile.Domain + " to " + expected + "."
                });
            }
            else
            {
                findings.Add(new EmailRoutingBypassFinding
                {
                    Code = EmailRoutingBypassFindingCode.MxMismatch,
                    IssueType = ConnectWiseDomainEmailSecurityConfigType.MailFlowMXDomian,
                    Message = "The live MX hosts (" + string.Join(", ", profile.LiveMxHosts) + ") are not the hosts the route expects (" + expected + ").",
                    Remediation = "Change the MX records of " + profile.Domain + " to " + expected + ", or correct the route."
                });
            }
        }

        /// <summary>
        /// Each gateway IP lands in exactly one of the covered or missing lists, by IsIpCovered
        /// against the connector's sender IPs; with no gateway IPs both lists are empty.
        /// </summary>
        private static EmailRoutingConnector Describe(ExchangeOnlineInboundConnector connector, IReadOnlyCollection<string> gatewayIps, ExchangeOnlineInboundConnector gatewayConnector)
        {
            List<string> covered = new List<string>();
            List<string> missing = new List<string>();
            foreach (string ip in gatewayIps ?? Array.Empty<string>())
            {
                (GatewayConnectorRules.IsIpCovered(ip, connector.SenderIPAddresses) ? covered : missing).Add(ip);
            }

            // IsGatewayConnector compares object references, so it is true only for the very
            // instance passed as gatewayConnector, and false for every connector when that
            // argument is null.
            return new EmailRoutingConnector
            {
                Name = connector.Name,
                Enabled = connector.Enabled,
                RestrictedToSenderIps = connector.RestrictDomainsToIPAddresses,
                SenderIPAddresses = new List<string>(connector.SenderIPAddresses ?? Array.Empty<string>()),
                EnhancedFilteringSkipIps = new List<string>(connector.EFSkipIPs ?? Array.Empty<string>()),
                IsGatewayConnector = ReferenceEquals(connector, gatewayConnector),
                GatewayIpsCovered = covered,
                GatewayIpsMissing = missing,
                EnhancedFilteringCoversSenderIps = GatewayConnectorRules.IsEnhancedFilterMatch(connector.SenderIPAddresses, connector.EFSkipIPs)
            };
        }
    }
}
