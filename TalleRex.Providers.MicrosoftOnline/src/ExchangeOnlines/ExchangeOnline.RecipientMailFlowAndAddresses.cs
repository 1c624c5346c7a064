/*
 * Builds and runs Exchange Online cmdlets that change a recipient's mail-flow settings and email
 * addresses. Each public step picks a Set- cmdlet from the recipient type, gets a runspace
 * executor for the credentials, chains the identity and parameters onto an EoRunspaceCommand or
 * EoRunspaceScript, and executes it. Address updates are split into several calls: additions, then
 * a primary change, then removals. Small static helpers quote script literals and shape folder and
 * rule identities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Text;
using Aspose.Email.Mapi;
using TalleRex.Providers.Base;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;



namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {        
        /// <summary>
        /// Sends one Set- call carrying the sender-authentication flag and the accept and reject
        /// lists together.
        /// </summary>
        void SetRecipientMailFlow(
            ExchangeOnlineCredentials credentials,
            string identity,
            ExchangeOnlineRecipientType type,
            ExchangeOnlineMailFlow mailFlow)
        {
            // Types other than mailbox, distribution group or contact throw NotSupportedException
            // here, before any executor is created.
            var command = SetCommandByType(type);
            var executor = this.GetRunspaceExecutor(credentials);

            // Each account list is reduced to an array of primary email addresses before being
            // passed. The parameter names come from the ExchangeOnlineDistributionGroupMailFlow
            // property selectors, whatever the recipient type.
            var action = new EoRunspaceCommand(command)
                .AddIdentity(identity)
                .AddParameter<ExchangeOnlineDistributionGroupMailFlow, bool>(
                X => X.RequireSenderAuthenticationEnabled,
                mailFlow.RequireSenderAuthenticationEnabled)
                .AddParameter<ExchangeOnlineDistributionGroupMailFlow, List<ExchangeOnlineAccount>>
                (x => x.AcceptAccounts, mailFlow.AcceptAccounts.Select(x => x.PrimaryEmailAddress).ToArray())
                .AddParameter<ExchangeOnlineDistributionGroupMailFlow, List<ExchangeOnlineAccount>>
                (x => x.RejectAccounts, mailFlow.RejectAccounts.Select(x => x.PrimaryEmailAddress).ToArray());

            executor.Execute(action, null);

        }

        /// <summary>
        /// Read-side counterpart of SetCommandByType, with the same three supported types.
        /// </summary>
        string GetCommandByType(ExchangeOnlineRecipientType type)
        {
            switch (type)
            {
                case ExchangeOnlineRecipientType.UserMailbox:
                    return "Get-Mailbox";

                case ExchangeOnlineRecipientType.MailUniversalDistributionGroup:
                    return "Get-DistributionGroup";
                case ExchangeOnlineRecipientType.MailContact:
                    return "Get-MailContact";
                default:
                    throw new NotSupportedException(string.Format("{0} is not supported", type));
            }

        }

        string SetCommandByType(ExchangeOnlineRecipientType type)
        {
            switch (type)
            {
                case ExchangeOnlineRecipientType.UserMailbox:
                    return "Set-Mailbox";

                case ExchangeOnlineRecipientType.MailUniversalDistributionGroup:
                    return "Set-DistributionGroup";
                case ExchangeOnlineRecipientType.MailContact:
                    return "Set-MailContact";
                default:
                    throw new NotSupportedException(string.Format("{0} is not supported", type));
            }

        }

        void UpdateRecipientEmailAddresses(ExchangeOnlineCredentials credentials,
            ExchangeOnlineRecipientType type,
            string identity,
            List<ExchangeOnlineEmailAddress> oldAddresses,
            List<ExchangeOnlineEmailAddress> addresses)
        {

            var executor = this.GetRunspaceExecutor(credentials);
            string command = string.Empty;
            // Only UserMailbox and MailUniversalSecurityGroup are accepted here; any other type
            // throws NotImplementedException.
            switch (type)
            {
                case ExchangeOnlineRecipientType.UserMailbox:
                    command = "Set-Mailbox";
                    break;
                case ExchangeOnlineRecipientType.MailUniversalSecurityGroup:
                    command = "Set-DistributionGroup";
                    break;
                default:
                    throw new NotImplementedException("Unsupported recipient type");
            }



            var AddingAddresses = addresses.Where(x => oldAddresses.All(z => z.EmailAddress.ToLowerInvariant() != x.EmailAddress.ToLowerInvariant()));
            var removingAddresses = oldAddresses.Where(x => addresses.All(z => z.EmailAddress.ToLowerInvariant() != x.EmailAddress.ToLowerInvariant()));


            foreach (var newAddress in AddingAddresses)
            {
                var action = new EoRunspaceScript<ExchangeOnlineAccount>(command)
                    .AddIdentity(identity)
                    .AddParameter<List<ExchangeOnlineEmailAddress>>(x => x.EmailAddresses, "@{ADD='" + EscapeScriptLiteral(newAddress.EmailAddress) + "'}");


                executor.Execute(action, null);
            }


            // First throws InvalidOperationException if either list has no primary entry. By this
            // point, any additions have already been executed.
            var nextPrimaryEmailAddress = addresses.First(x => x.IsPrimary);
            var oldPrimaryEmailAddress = oldAddresses.First(x => x.IsPrimary);

            // The primary is only reassigned when it differs ignoring case. The lowercased address
            // has SmtpProtocol stripped before it is set as WindowsEmailAddress.
            if (nextPrimaryEmailAddress.EmailAddress.ToLowerInvariant() != oldPrimaryEmailAddress.EmailAddress.ToLowerInvariant())
            {
                var actionPrimary = new EoRunspaceCommand<ExchangeOnlineAccount>(command)
                    .AddIdentity(identity)
                    .AddParameter<string>(x => x.WindowsEmailAddress, nextPrimaryEmailAddress.EmailAddress.ToLowerInvariant().Replace(SmtpProtocol, ""));


                executor.Execute(actionPrimary, null);
            }

            // Removals run after the primary switch, so an old primary that appears in the removal
            // set is removed only after the new primary has been set.
            foreach (var oldAddress in removingAddresses)
            {
                var action = new EoRunspaceScript<ExchangeOnlineAccount>(command)
                    .AddIdentity(identity)
                    .AddParameter<List<ExchangeOnlineEmailAddress>>(x => x.EmailAddresses, "@{Remove='" + EscapeScriptLiteral(oldAddress.EmailAddress) + "'}");


                executor.Execute(action, null);
            }

        }

        void AddRecipientEmailAddress(
            ExchangeOnlineCredentials credentials,
            ExchangeOnlineRecipientType type,
            string identity,
            string address)
        {
            var executor = this.GetRunspaceExecutor(credentials);
            string command = string.Empty;
            switch (type)
            {
                case ExchangeOnlineRecipientType.UserMailbox:
                    command = "Set-Mailbox";
                    break;
                case ExchangeOnlineRecipientType.MailUniversalSecurityGroup:
                    command = "Set-DistributionGroup";
                    break;
                default:
                    throw new NotImplementedException("Unsupported recipient type");
            }

            // Adds a single address without reading or comparing the existing ones. The parameter
            // is named by string rather than by selector.
            var action = new EoRunspaceScript<ExchangeOnlineAccount>(command)
                .AddIdentity(identity)
                .AddParameter("EmailAddresses", "@{ADD='" + EscapeScriptLiteral(address) + "'}");

            executor.Execute(action, null);
        }

        static string EscapeScriptLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// For example, "jdoe" and "Inbox" give "jdoe:\Inbox".
        /// </summary>
        static string GetMailboxFolderId(string accountname, string folder)
        {
            return string.Format("{0}:\\{1}", accountname, folder);
        }

        /// <summary>
        /// Returns the segment after the first backslash, so "jdoe\Rule1" gives "Rule1". The
        /// Identity value must contain a backslash for index 1 to exist.
        /// </summary>
        static string GetMailboxRuleIdentity(PSObject result)
        {
            return result.GetString("Identity", "").Split('\\')[1];
        }
    }
}
