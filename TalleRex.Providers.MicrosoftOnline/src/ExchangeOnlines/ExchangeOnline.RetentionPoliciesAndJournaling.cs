/*
 * Manages Exchange Online retention policies, journaling settings and outbound connectors by
 * building PowerShell cmdlet commands and running them through a runspace executor. Every method
 * except SetOutboundConnector asks GetRunspaceExecutor for an executor built from the given
 * credentials, then builds one command with its identity and parameters and executes it. The
 * results are either mapped to typed objects or discarded. Typed commands name their parameters
 * with property-selector lambdas, and some reads attach includers that fill related properties
 * through the same executor. SetOutboundConnector chains the connector get, create and update
 * paths.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;
using ExchangeOnlineAccount = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {

        #region retentionpolicies

        /// <summary>
        /// Runs Get-RetentionPolicy with no identity, so every policy the cmdlet returns is mapped
        /// into the list; no tag includer is attached here, unlike GetRetentionPolicy.
        /// </summary>
        public List<ExchangeOnlineRetentionPolicy> GetRetentionPolicies(ExchangeOnlineCredentials credentials)
        {
            var executor = GetRunspaceExecutor(credentials);
            var cmd = new EoRunspaceCommand("Get-RetentionPolicy");
            return executor.Execute<ExchangeOnlineRetentionPolicy>(cmd).ToList();
        }

        public ExchangeOnlineRetentionPolicy GetRetentionPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var executor = GetRunspaceExecutor(credentials);
            // The TagsIncluder is handed the same executor, so the Tags property is filled within
            // this call's session.
            var cmd = new EoRunspaceCommand<ExchangeOnlineRetentionPolicy>("Get-RetentionPolicy")
                        .AddIdentity(identity)
                        .IncludeProperty(x => x.Tags, new TagsIncluder(executor));
            // FirstOrDefault gives null when the identity matches no policy instead of throwing.
            return executor.Execute<ExchangeOnlineRetentionPolicy>(cmd).FirstOrDefault();
        }

        public void CreateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy)
        {
            var executor = GetRunspaceExecutor(credentials);
            // Tags are sent as a list of their Id values; policy.Tags must be non-null or Select
            // throws ArgumentNullException.
            var cmd = new EoRunspaceCommand<ExchangeOnlineRetentionPolicy>("New-RetentionPolicy")
                .AddParameter(x => x.Name, policy.Name)
                .AddParameter(x => x.Tags, policy.Tags.Select(x => x.Id).ToList());
            executor.Execute(cmd);
        }

        public void UpdateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy)
        {
            var executor = GetRunspaceExecutor(credentials);
            // The target is picked by policy.Id, while Name and the Id list of Tags are sent as
            // new values; Tags must be non-null here as well.
            var cmd = new EoRunspaceCommand<ExchangeOnlineRetentionPolicy>("Set-RetentionPolicy")
                .AddIdentity(policy.Id)
                .AddParameter(x => x.Name, policy.Name)
                .AddParameter(x => x.Tags, policy.Tags.Select(x => x.Id).ToList());
            executor.Execute(cmd);
        }

        public void RemoveRetentionPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var executor = GetRunspaceExecutor(credentials);
            // Built as an EoRunspaceScript rather than an EoRunspaceCommand, with the confirm and
            // force switches appended after the identity.
            var cmd = new EoRunspaceScript("Remove-RetentionPolicy")
                .AddIdentity(identity)
                .AddConfirm()
                .AddForce();
            executor.Execute(cmd);
        }

        #endregion
        #region Journaling
        public ExchangeOnlineTransportConfig GetTransportConfig(ExchangeOnlineCredentials credentials)
        {
            var executor = GetRunspaceExecutor(credentials);
            var cmd = new EoRunspaceCommand("Get-TransportConfig");
            // First throws InvalidOperationException if the cmdlet returns nothing, unlike the
            // FirstOrDefault reads elsewhere in this class.
            return executor.Execute<ExchangeOnlineTransportConfig>(cmd).First();
        }

        public void SetAlternateJournalingAddress(ExchangeOnlineCredentials credentials, ExchangeOnlineAccount account)
        {
            var executor = GetRunspaceExecutor(credentials);
            // Only JournalingReportNdrTo is set, taken from the account's primary email address;
            // no other transport settings are passed.
            var cmd = new EoRunspaceCommand<ExchangeOnlineTransportConfig>("Set-TransportConfig")
                .AddParameter(x => x.JournalingReportNdrTo, account.PrimaryEmailAddress);
            executor.Execute(cmd);
        }

        public List<ExchangeOnlineJournalingRule> GetJournalingRules(ExchangeOnlineCredentials credentials)
        {
            var executor = GetRunspaceExecutor(credentials);
            // The account includer fills each rule's Recipient using this executor, so the
            // returned rules carry account objects rather than raw values.
            var cmd = new EoRunspaceCommand<ExchangeOnlineJournalingRule>("Get-JournalRule")
                        .IncludeProperty(x => x.Recipient, new ExchangeOnlineAccountIncluder(executor));
            return executor.Execute<ExchangeOnlineJournalingRule>(cmd).ToList();

        }

        public ExchangeOnlineJournalingRule GetJournalingRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var executor = GetRunspaceExecutor(credentials);
            
            var cmd = new EoRunspaceCommand<ExchangeOnlineJournalingRule>("Get-JournalRule")
                            .AddIdentity(identity)
                            .IncludeProperty(x => x.Recipient, new ExchangeOnlineAccountIncluder(executor));
            // Returns null when no rule matches the identity.
            return executor.Execute<ExchangeOnlineJournalingRule>(cmd).FirstOrDefault();

        }

        public void CreateJournalingRule(ExchangeOnlineCredentials credentials, ExchangeOnlineJournalingRule rule)
        {
            var executor = GetRunspaceExecutor(credentials);
            var cmd = new EoRunspaceCommand<ExchangeOnlineJournalingRule>("New-JournalRule")
                .AddParameter(x => x.Name, rule.Name)
                .AddParameter(x => x.JournalEmailAddress, rule.JournalEmailAddress)
                .AddParameter(x => x.Recipient, rule.Recipient?.PrimaryEmailAddress)
                .AddParameter(x => x.Scope, rule.Scope)
                .AddParameter(x => x.Enabled, rule.Enabled);
            executor.Execute(cmd);
        }

        public void UpdateJournalingRule(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineJournalingRule rule)
        {
            var executor = GetRunspaceExecutor(credentials);
            // The rule is picked by the separate identity argument, not by a field of rule, and
            // Enabled is not passed here, unlike CreateJournalingRule.
            var cmd = new EoRunspaceCommand<ExchangeOnlineJournalingRule>("Set-JournalRule")
                .AddIdentity(identity)
                .AddParameter(x => x.Name, rule.Name)
                .AddParameter(x => x.JournalEmailAddress, rule.JournalEmailAddress)
                .AddParameter(x => x.Recipient, rule.Recipient?.PrimaryEmailAddress)
                .AddParameter(x => x.Scope, rule.Scope);
            executor.Execute(cmd);
        }

        public void RemoveJournalingRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var executor = GetRunspaceExecutor(credentials);
            // Only the confirm switch is added; unlike RemoveRetentionPolicy there is no force
            // switch.
            var cmd = new EoRunspaceCommand("Remove-JournalRule")
                .AddIdentity(identity)
                .AddConfirm();
            executor.Execute(cmd);

        }

        #endregion

        #region OutboundConnector
        public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(ExchangeOnlineCredentials credentials)
        {
            var executor = GetRunspaceExecutor(credentials);
            var cmd = new EoRunspaceCommand("Get-OutboundConnector");
            // A fresh ResultObject is handed to Execute, and the untyped results are converted to
            // connectors with ConvertToList.
            var results = new Base.ResultObjects.ResultObject();
            return executor.Execute(cmd, results).ConvertToList<ExchangeOnlineOutboundConnector>();
        }

        public ExchangeOnlineOutboundConnector GetOutboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            var executor = GetRunspaceExecutor(credentials);
            var cmd = new EoRunspaceCommand("Get-OutboundConnector").AddIdentity(identity);

            var results = new Base.ResultObjects.ResultObject();
            var result = executor.Execute(cmd, results).FirstOrDefault();
            // A missing connector yields null; otherwise the single result is converted to the
            // connector type.
            return result == null ? null : result.ConvertTo<ExchangeOnlineOutboundConnector>();
        }

        public void SetOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector)
        {
            // Looks the connector up by its Identity. When it is missing it is created first, but
            // UpdateOutboundConnector runs in both cases, so a new connector is created and then
            // immediately updated with the same values. connector must be non-null.
            var isExist = GetOutboundConnector(credentials, connector.Identity);
            if (isExist == null)
            {
                CreateOutboundConnector(credentials, connector);
            }
            UpdateOutboundConnector(credentials, connector);
        }
        #endregion
    }
}
