/*
 * Runs per-mailbox and mail-contact operations against Exchange Online for one organization item.
 * Almost every public method follows the same chain: GetOrganizationOrException resolves the
 * organization, its credentials are loaded, and the server proxy is picked from the organization's
 * package service id and the item id before the call is forwarded. Some operations run inside a
 * task started by _taskManager, which records parameters and, on failure, writes the error and
 * rethrows it. SaveMailBoxAddresses also updates the local account record and email security
 * settings. Delegation and retention policy changes are written to the object audit log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Common.Filtering;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    #region Mailbox
    /// <summary>
    /// Replaces a mailbox's addresses in Exchange Online, then updates the local account if
    /// accountId resolves. If email security is enabled, it also syncs the primary address change
    /// and the aliases being removed.
    /// </summary>
    public void SaveMailBoxAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses, int accountId)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        // Must be read before SetMailBoxAddresses overwrites them. Otherwise the list of removed
        // aliases worked out below would be built from the new set and come out empty.
        var currentEmails = server.GetMailboxEmailAddress(cred, identity);
        server.SetMailBoxAddresses(cred, identity, addresses.ToArray());
        var account = GetAccountById(itemId, accountId);
        if (account is not null)
        {
            // Captured before UpdateExchangeAccountPrimaryEmailAddress runs, so the email security
            // sync below still receives the old primary address.
            var currentPrimaryEmail = account.PrimaryEmailAddress;
            var address = addresses.FirstOrDefault(x => x.IsPrimary);
            var primaryEmail = address is not null ? address.EmailAddress.Trim().ToLowerInvariant().Replace(@"smtp:", "") : identity;
            _dataProvider.UpdateExchangeAccountPrimaryEmailAddress(account.AccountId, primaryEmail);
            SaveAccountEmailAddressesToDB(account.AccountId, addresses);
            if(!_emailSecurityController.Value.EmailSecurityResourceGroupDisabled(org.PackageId))
            {
                //update email security
                List<string> emailAliases = [];
                // If alias detection fails, the error is logged and emailAliases stays empty. The
                // primary-address sync and the alias sync below still run.
                try
                {
                    // Despite the name, these are the submitted addresses other than the primary
                    // one, compared case-insensitively. They form the new alias set.
                    var oldAliases = addresses.Where(x => !string.Equals(x.EmailAddress, primaryEmail, StringComparison.InvariantCultureIgnoreCase)).ToList();
                    var newEmailsFormatted = GetFormattedEmailAddressesToUpdate(oldAliases);
                    var currentEmailsFormatted = GetFormattedEmailAddressesToUpdate(currentEmails.ToList());
                    // Keeps the current addresses that have no match in the new set, which are the
                    // aliases being removed. For example, current {a, b} and new {b, c} yield [a].
                    emailAliases = currentEmailsFormatted.Where(x => !newEmailsFormatted.Any(c => string.Equals(c.EmailAddress, x.EmailAddress, StringComparison.InvariantCultureIgnoreCase))).Select(x => x.EmailAddress).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Error on identify alias to remove");                    
                }               

                _emailSecurityController.Value.SyncEmailSecuritySettingsPrimaryEmailChanged(org.PackageId, itemId, currentPrimaryEmail, primaryEmail);

                // Passes only the account id and the new primary address, wrapped in a minimal
                // ExchangeOnlineAccount.
                SyncEmailSecurityForEmailAliasOfAccount(org.PackageId, itemId, new ExchangeOnlineAccount() { Id = account.AccountId.ToString(), PrimaryEmailAddress = primaryEmail }, emailAliases);
            }
        }
    }

    /// <summary>
    /// Forwards straight to the server; unlike SaveMailBoxAddresses, the local account record is
    /// not touched.
    /// </summary>
    public void AddMailBoxAddress(int itemId, string identity, string address, ExchangeOnlineRecipientType recipientType)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        server.AddMailBoxAddress(cred, identity, address, recipientType);
    }

    public void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxOrganization(cred, mailboxName, organization);
    }

    public void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxMemberOf(cred, mailboxName, memberOfList);
    }

    public void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
    {
        // The delegation is serialized into the task parameters here, and written again to the
        // task log as a parameter below.
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_PERMISSIONS", itemId, new BackgroundTaskParameter("delegation", JsonConvert.SerializeObject(delegation, Formatting.Indented))))
        {
            LogExtension.SetItemName(mailboxName, _taskManager);
            try
            {
                _taskManager.WriteParameter("delegation", JsonConvert.SerializeObject(delegation, Formatting.Indented));

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org is null)
                    throw new NullReferenceException("Organization not found");


                //for UI we use account names, so we need to get the account id for the users 
                foreach (var access in delegation.ContactsAccessUsers)
                {
                    // Each name is resolved to its AzureObjectId. A name with no local account
                    // gets a null UserId. The delegation object is changed in place, so both the
                    // server call and the audit entry see the resolved ids.
                    var account = _exchangeServerController.Value.GetAccountByAccountName(access.User);
                    access.UserId = account?.AzureObjectId;
                }

                // Same name-to-id resolution as for contacts access, applied to calendar access.
                foreach (var access in delegation.CalendarAccessUsers)
                {
                    var account = _exchangeServerController.Value.GetAccountByAccountName(access.User);
                    access.UserId = account?.AzureObjectId;
                }

                var cred = GetExchangeOnlineCredentials(org);
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxDelegation(cred, mailboxName, delegation);
                // The audit entry is written only when the mailbox name maps to a local account,
                // because the entry is keyed by that account's id.
                var account2 = _exchangeServerController.Value.GetAccountByAccountName(mailboxName);
                if (account2 is not null)
                    _objectAuditLogController.Log(ObjectAuditLogObjectType.Mailbox, account2.AccountId.ToString(CultureInfo.InvariantCulture), ObjectAuditLogActionType.Update, "Mailbox permissions changed", delegation);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                // After the error is logged, the bare throw rethrows the original exception with
                // its stack trace intact.
                throw;
            }
        }
    }

    public void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        server.SetForwardingAddress(accountName, enableForwarding, forwardingAccountName, forwardingSmtpAddress, forwardToBoth, cred);
    }

    /// <summary>
    /// Convenience overload that passes false for withUsingOwnRunSpace.
    /// </summary>
    public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
    {
        return GetMailboxFeatures(itemId, mailboxName, false);
    }

    public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName, bool withUsingOwnRunSpace)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_MAILBOX_FEATURES", itemId, new BackgroundTaskParameter("mailboxName", mailboxName)))
        {
            var org = GetOrganizationOrException(itemId);
            var cred = GetExchangeOnlineCredentials(org);
            // Called before the server is resolved; the server call below receives this same cred
            // object.
            SetRunSpaceKeySuffix(mailboxName, withUsingOwnRunSpace, cred);

            var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            try
            {
                var features = server.GetMailboxFeatures(cred, mailboxName);
                // Keeps a copy of the current policy as the previous one. When the object comes
                // back to SaveMailboxFeatures, a changed CurrentRetentionPolicy can then be
                // detected.
                features.PrevRetentionPolicy = features.CurrentRetentionPolicy;
                return features;
            }
            catch (Exception ex)
            {
                // WriteError returns the exception it logs, and that returned exception is what
                // gets thrown.
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public List<string> GetArchiveEnabledMailboxes(int itemId)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

        return server.GetArchiveEnabledMailboxes(cred).ToList();
    }

    public void SaveMailboxFeatures(int itemId, int accountId, string mailboxName, ExchangeOnlineMailoboxFeatures features)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_RETENTION_POLICY_AND_OTHER_FEATURES"))
        {
            _taskManager.WriteParameter("mailboxName", mailboxName);
            _taskManager.WriteParameter("retentionPolicy", features.CurrentRetentionPolicy);
            _taskManager.WriteParameter("features", JsonConvert.SerializeObject(features, Formatting.Indented));


            // Audits only a real policy change, and the lambda supplies the previous value. The
            // entry is written before the organization lookup, so it is logged even if the later
            // server call fails.
            if (features.CurrentRetentionPolicy != features.PrevRetentionPolicy)
            {
                _objectAuditLogController.Log(ObjectAuditLogObjectType.Mailbox, accountId.ToString(), ObjectAuditLogActionType.Update, $"Retention policy changed",
                    new { RetentionPolicy = features.CurrentRetentionPolicy }, () => new { RetentionPolicy = features.PrevRetentionPolicy });
            }

            var org = GetOrganizationOrException(itemId);
            var cred = GetExchangeOnlineCredentials(org);

            //activate organization customization if not yet
            EnableOrganizationCustomizationIfNotYet(itemId);

            // Organization customization is enabled first, then the feature set is applied to the
            // mailbox.
            var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            server.SetMailboxFeatures(cred, mailboxName, features);
        }
    }

    public void StartManagedFolderAssistant(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).StartManagedFolderAssistant(cred, mailboxName);
    }

    /// <summary>
    /// Shared first step for most operations here. It throws ItemNotFoundException when no
    /// organization exists for the item.
    /// </summary>
    private Organization GetOrganizationOrException(int itemId)
    {
        var org = _organizationController.Value.GetOrganization(itemId);
        if (org is null)
            throw new ItemNotFoundException("Organization not found");

        return org;
    }

    /// <summary>
    /// Same lookup as above, but returns null instead of throwing.
    /// </summary>
    private Organization? GetOrganizationOrNull(int itemId)
    {
        return _organizationController.Value.GetOrganization(itemId);
    }
    

    public void SetMailboxMessageCopyForSentAsEnabled(int itemId, string mailboxName,
        bool messageCopyForSentAsEnabled)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);

        GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxMessageCopyForSentAsEnabled(cred,
            mailboxName, messageCopyForSentAsEnabled);
    }

    public void SetMailboxMessageCopyForSendOnBehalfEnabled(int itemId, string mailboxName,
        bool messageCopyForSendOnBehalfEnabled)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);

        GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxMessageCopyForSendOnBehalfEnabled(
            cred, mailboxName, messageCopyForSendOnBehalfEnabled);
    }
    #endregion

    /// <summary>
    /// A domain that is neither an onmicrosoft domain nor one of the organization's domains is
    /// rejected. An onmicrosoft domain that is not an organization domain is accepted. An
    /// organization domain is accepted unless IsO365Domain returns a negative value.
    /// </summary>
    public bool CheckIfDomainIsAccepted(int itemId, string domain)
    {
        // The organization's domains are matched by name, ignoring case under the current culture.
        var orgDomain = _organizationController.Value.GetOrganizationDomains(itemId, true)
            .FirstOrDefault(d => d.DomainName.Equals(domain, StringComparison.CurrentCultureIgnoreCase));

        if (!_microsoftOnlineServicesController.Value.IsOnMicrosoftDomain(domain) && orgDomain is null)
        {
            return false;
        }

        return orgDomain is null ||
               !(_microsoftOnlineServicesController.Value.IsO365Domain(itemId, orgDomain.DomainId) < 0);
    }

    /// <summary>
    /// Returns the first account with this name in the item whose type is neither User nor
    /// OtherMailbox, or -1 if none matches.
    /// </summary>
    public int GetAccountIdByEoIdentity(int itemId, string upn)
    {
        var account = _exchangeServerController.Value.GetAccountsByAccountName(upn).Find(a =>
            a.ItemId == itemId && a.AccountType != ExchangeAccountType.User &&
            !(a.AccountType == ExchangeAccountType.OtherMailbox));

        return account?.AccountId ?? -1;
    }

    public ExchangeOnlineAccount GetAccount(int itemId, string identity)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetAccount(cred, identity);
    }
    
    /// <summary>
    /// Lists mailboxes from Exchange Online, keeps those that match local accounts of the given
    /// type, and returns their primary addresses.
    /// </summary>
    public List<string> GetMailboxesPrimaryEmailAddress(int itemId, ExchangeAccountType accountType)
    {
        var org = GetOrganizationOrException(itemId);

        var cred = GetExchangeOnlineCredentials(org);

        var accounts = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetExchangeOnlineMailBoxes(cred);

        // The account type is passed as its integer enum value converted to a string.
        var filteredAccounts = IntersectWithPremisesAccounts(itemId, accounts, ((int)accountType).ToString()).ToList();

        // An empty list is returned when no mailbox matches.
        return !filteredAccounts.Any() ? [] : filteredAccounts.Select(x => x.PrimaryEmailAddress).ToList();
    }
    

    #region MailContacts

    public ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        // All contacts are loaded; filtering and paging are then done in memory.
        var contacts = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailContacts(cred);

        var pagedContacts = new ExchangeOnlineContactsPaged();
        // DisplayName and PrimaryEmailAddress are passed to ApplyFilter together with the caller's
        // filter column and value.
        var filteredContacts = contacts.ApplyFilter(filterColumn, filterValue, "DisplayName", "PrimaryEmailAddress").ToList();
        // TotalCount counts the filtered rows the pages are drawn from.
        pagedContacts.TotalCount = filteredContacts.Count;
        // Paging is zero-based: startRow 20 with maximumRows 10 returns the 21st to 30th filtered
        // contacts. Fewer are returned near the end of the list.
        pagedContacts.Items = filteredContacts
            .Skip(startRow).Take(maximumRows).ToList();

        return pagedContacts;
    }

    public void RemoveContact(int itemId, string identity)
    {
        // The identity is recorded both as a task parameter and as the task's item name.
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_CONTACT", itemId,
                   new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);

            try
            {
                var org = GetOrganizationOrException(itemId);
                var cred = GetExchangeOnlineCredentials(org);
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveContact(cred, identity);
            }
            catch (Exception ex)
            {
                // Errors are logged to the task and the returned exception is rethrown.
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void CreateContact(int itemId, ExchangeOnlineCreateContact newContact)
    {
        using (var taskLogger = _taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_CONTACT", itemId))
        {
            LogExtension.SetItemName(newContact?.Name, _taskManager);

            try
            {
                var org = GetOrganizationOrException(itemId);
                var cred = GetExchangeOnlineCredentials(org);

                var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                // Creation is refused when a recipient already uses the email address, so no
                // duplicate is created. The exception thrown is logged through WriteError below.
                if(!server.CheckEmailAdressesAvailability(cred, new ExchangeOnlineEmailAddress() { EmailAddress = newContact.Email }))
                    throw new Exception("A recipient with this email address already exists.");

                // Runs only after the availability check above has passed.
                server.CreateContact(cred, newContact);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Plain read from Exchange Online with no task logging.
    /// </summary>
    public ExchangeOnlineContact GetContact(int itemId, string identity)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContact(cred, identity);
    }

    /// <summary>
    /// Updates the contact inside a SET_CONTACT task, with identity as the item name.
    /// </summary>
    public void SetContact(int itemId, string identity, ExchangeOnlineContact contact)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_CONTACT", itemId))
        {
            LogExtension.SetItemName(identity, _taskManager);

            try
            {
                var org = GetOrganizationOrException(itemId);
                var cred = GetExchangeOnlineCredentials(org);
                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetContact(cred, identity, contact);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Plain read of the contact's mail flow settings, with no task logging.
    /// </summary>
    public ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity)
    {
        var org = GetOrganizationOrException(itemId);
        var cred = GetExchangeOnlineCredentials(org);
        return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetContactMailFlow(cred, identity);
    }

    #endregion
}
