/*
 * Synchronises users of an organization between the local account database and an Office 365
 * tenant, reached through the provider that GetMicrosoftOnlineServices returns for the package's
 * service id. SynchronizeO365Users sends the locally linked users to the provider and takes over
 * its result. It then re-marks local users the tenant no longer reports, trims or suspends their
 * subscriptions, drops their local license rows and copies back Azure object ids matched by UPN.
 * UpdateO365UserAttributes pushes one user's attributes and password-expiry flag, and
 * GetO365UsersForImport lists tenant users not yet linked locally. The private helpers compare two
 * OrganizationUser snapshots field by field, treating null and "" as equal.
 */
using TalleRex.Common;
using TalleRex.Core.Common.DataProviders;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreBase;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution;
using TalleRex.CoreEsToServerProxy.Proxy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Builds one message per field where the Azure value is null or empty and the AD value is
        /// not, so the old value always reads as ''. A field that differs but is non-empty on both
        /// sides yields no message here.
        /// </summary>
        private List<string> GetEmptyAttributesMessages(OrganizationUser adUser, OrganizationUser aadUser)
        {
            var infoMessages = new List<string>();
            // A null AD value is skipped as well, so clearing a field never produces a message
            // from this method.
            if (String.IsNullOrEmpty(aadUser.DisplayName) && !String.IsNullOrEmpty(adUser.DisplayName))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' DisplayName changed from '' to '" + adUser.DisplayName + "'");
            if (String.IsNullOrEmpty(aadUser.FirstName) && !String.IsNullOrEmpty(adUser.FirstName))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' FirstName changed from '' to '" + adUser.FirstName + "'");
            if (String.IsNullOrEmpty(aadUser.LastName) && !String.IsNullOrEmpty(adUser.LastName))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' LastName changed from '' to '" + adUser.LastName + "'");
            if (String.IsNullOrEmpty(aadUser.Address) && !String.IsNullOrEmpty(adUser.Address))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Address changed from '' to '" + adUser.Address + "'");
            if (String.IsNullOrEmpty(aadUser.City) && !String.IsNullOrEmpty(adUser.City))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' City changed from '' to '" + adUser.City + "'");
            if (String.IsNullOrEmpty(aadUser.State) && !String.IsNullOrEmpty(adUser.State))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' changed from '' to '" + adUser.State + "'");
            if (String.IsNullOrEmpty(aadUser.Zip) && !String.IsNullOrEmpty(adUser.Zip))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Zip changed from '' to '" + adUser.Zip + "'");
            if (String.IsNullOrEmpty(aadUser.Country) && !String.IsNullOrEmpty(adUser.Country))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Country changed from '' to '" + adUser.Country + "'");
            if (String.IsNullOrEmpty(aadUser.JobTitle) && !String.IsNullOrEmpty(adUser.JobTitle))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' JobTitle changed from '' to '" + adUser.JobTitle + "'");
            if (String.IsNullOrEmpty(aadUser.Department) && !String.IsNullOrEmpty(adUser.Department))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Department changed from '' to '" + adUser.Department + "'");
            if (String.IsNullOrEmpty(aadUser.BusinessPhone) && !String.IsNullOrEmpty(adUser.BusinessPhone))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' BusinessPhone changed from '' to '" + adUser.BusinessPhone + "'");
            if (String.IsNullOrEmpty(aadUser.Fax) && !String.IsNullOrEmpty(adUser.Fax))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Fax changed from '' to '" + adUser.Fax + "'");
            if (String.IsNullOrEmpty(aadUser.MobilePhone) && !String.IsNullOrEmpty(adUser.MobilePhone))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' MobilePhone changed from '' to '" + adUser.MobilePhone + "'");

            return infoMessages;
        }

        /// <summary>
        /// Reports every field whose values differ once null is read as "", showing the Azure value
        /// as the old one and the AD value as the new one. Comparison is ordinal and
        /// case-sensitive, so "Paris" vs "paris" produces a message.
        /// </summary>
        private List<string> GetAttributesChangeMessages(OrganizationUser adUser, OrganizationUser aadUser)
        {
            var infoMessages = new List<string>();
            if ((adUser.DisplayName ?? "") != (aadUser.DisplayName ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' DisplayName changed from '" + aadUser.DisplayName + "' to '" + adUser.DisplayName + "'");
            if ((adUser.FirstName ?? "") != (aadUser.FirstName ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' FirstName changed from '" + aadUser.FirstName + "' to '" + adUser.FirstName + "'");
            if ((adUser.LastName ?? "") != (aadUser.LastName ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' LastName changed from '" + aadUser.LastName + "' to '" + adUser.LastName + "'");
            if ((adUser.Address ?? "") != (aadUser.Address ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Address changed from '" + aadUser.Address + "' to '" + adUser.Address + "'");
            if ((adUser.Office ?? "") != (aadUser.Office ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Office changed from '" + aadUser.Office + "' to '" + adUser.Office + "'");
            if ((adUser.City ?? "") != (aadUser.City ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' City changed from '" + aadUser.City + "' to '" + adUser.City + "'");
            if ((adUser.State ?? "") != (aadUser.State ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' State changed from '" + aadUser.State + "' to '" + adUser.State + "'");
            if ((adUser.Zip ?? "") != (aadUser.Zip ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Zip changed from '" + aadUser.Zip + "' to '" + adUser.Zip + "'");
            if ((adUser.Country ?? "") != (aadUser.Country ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Country changed from '" + aadUser.Country + "' to '" + adUser.Country + "'");
            if ((adUser.JobTitle ?? "") != (aadUser.JobTitle ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' JobTitle changed from '" + aadUser.JobTitle + "' to '" + adUser.JobTitle + "'");
            if ((adUser.Department ?? "") != (aadUser.Department ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Department changed from '" + aadUser.Department + "' to '" + adUser.Department + "'");
            if ((adUser.BusinessPhone ?? "") != (aadUser.BusinessPhone ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' BusinessPhone changed from '" + aadUser.BusinessPhone + "' to '" + adUser.BusinessPhone + "'");
            if ((adUser.Fax ?? "") != (aadUser.Fax ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' Fax changed from '" + aadUser.Fax + "' to '" + adUser.Fax + "'");
            if ((adUser.MobilePhone ?? "") != (aadUser.MobilePhone ?? ""))
                infoMessages.Add("AAD User '" + aadUser.UserPrincipalName + "' MobilePhone changed from '" + aadUser.MobilePhone + "' to '" + adUser.MobilePhone + "'");

            return infoMessages;
        }

        /// <summary>
        /// Returns true only when every listed field matches after mapping null to "", using
        /// case-sensitive string equality. Unlike the message builders it also compares the
        /// manager's Azure object id, with a missing manager counting as "".
        /// </summary>
        private bool IsEqualUsersAttributes(OrganizationUser adUser, OrganizationUser aadUser)
        {
            if ((adUser.DisplayName ?? "") == (aadUser.DisplayName ?? "") &&
                (adUser.Manager?.AzureObjectId ?? "") == (aadUser.Manager?.AzureObjectId ?? "") &&
                (adUser.FirstName ?? "") == (aadUser.FirstName ?? "") &&
                (adUser.LastName ?? "") == (aadUser.LastName ?? "") &&
                (adUser.Country ?? "") == (aadUser.Country ?? "") &&
                (adUser.Zip ?? "") == (aadUser.Zip ?? "") &&
                (adUser.State ?? "") == (aadUser.State ?? "") &&
                (adUser.City ?? "") == (aadUser.City ?? "") &&
                (adUser.Address ?? "") == (aadUser.Address ?? "") &&
                (adUser.JobTitle ?? "") == (aadUser.JobTitle ?? "") &&
                (adUser.Department ?? "") == (aadUser.Department ?? "") &&
                (adUser.Office ?? "") == (aadUser.Office ?? "") &&
                (adUser.BusinessPhone ?? "") == (aadUser.BusinessPhone ?? "") &&
                (adUser.MobilePhone ?? "") == (aadUser.MobilePhone ?? "") &&
                (adUser.Fax ?? "") == (aadUser.Fax ?? ""))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Produces diagnostic lines with both values for each differing field. The manager id is
        /// not compared here, so when only the manager differs IsEqualUsersAttributes returns false
        /// while this list is empty.
        /// </summary>
        private List<string> GetDifferentUsersAttributes(OrganizationUser adUser, OrganizationUser aadUser)
        {
            var result = new List<string>();
            if ((adUser.DisplayName ?? "") != (aadUser.DisplayName ?? ""))
                result.Add("adUser.DisplayName='" + adUser.DisplayName + "' aadUser.DisplayName='" + aadUser.DisplayName + "'");
            if ((adUser.FirstName ?? "") != (aadUser.FirstName ?? ""))
                result.Add("adUser.FirstName='" + adUser.FirstName + "' aadUser.FirstName='" + aadUser.FirstName + "'");
            if ((adUser.LastName ?? "") != (aadUser.LastName ?? ""))
                result.Add("adUser.LastName='" + adUser.LastName + "' aadUser.LastName='" + aadUser.LastName + "'");
            if ((adUser.Country ?? "") != (aadUser.Country ?? ""))
                result.Add("adUser.Country='" + adUser.Country + "' aadUser.Country='" + aadUser.Country + "'");
            if ((adUser.Zip ?? "") != (aadUser.Zip ?? ""))
                result.Add("adUser.Zip='" + adUser.Zip + "' aadUser.Zip='" + aadUser.Zip + "'");
            if ((adUser.State ?? "") != (aadUser.State ?? ""))
                result.Add("adUser.State='" + adUser.State + "' aadUser.State='" + aadUser.State + "'");
            if ((adUser.City ?? "") != (aadUser.City ?? ""))
                result.Add("adUser.City='" + adUser.City + "' aadUser.City='" + aadUser.City + "'");
            if ((adUser.Address ?? "") != (aadUser.Address ?? ""))
                result.Add("adUser.Address='" + adUser.Address + "' aadUser.Address='" + aadUser.Address + "'");
            if ((adUser.JobTitle ?? "") != (aadUser.JobTitle ?? ""))
                result.Add("adUser.JobTitle='" + adUser.JobTitle + "' aadUser.JobTitle='" + aadUser.JobTitle + "'");
            if ((adUser.Department ?? "") != (aadUser.Department ?? ""))
                result.Add("adUser.Department='" + adUser.Department + "' aadUser.Department='" + aadUser.Department + "'");
            if ((adUser.Office ?? "") != (aadUser.Office ?? ""))
                result.Add("adUser.Office='" + adUser.Office + "' aadUser.Office='" + aadUser.Office + "'");
            if ((adUser.BusinessPhone ?? "") != (aadUser.BusinessPhone ?? ""))
                result.Add("adUser.BusinessPhone='" + adUser.BusinessPhone + "' aadUser.BusinessPhone='" + aadUser.BusinessPhone + "'");
            if ((adUser.MobilePhone ?? "") != (aadUser.MobilePhone ?? ""))
                result.Add("adUser.MobilePhone='" + adUser.MobilePhone + "' aadUser.MobilePhone='" + aadUser.MobilePhone + "'");
            if ((adUser.Fax ?? "") != (aadUser.Fax ?? ""))
                result.Add("adUser.Fax='" + adUser.Fax + "' aadUser.Fax='" + aadUser.Fax + "'");
            return result;
        }

        /// <summary>
        /// Runs as a task: the result from StartResultTask is replaced by the provider's result
        /// once the tenant is reached, and the finally block completes the task with that result
        /// whenever IsSuccess is false. When the service id is 0, settings are missing or TenantId
        /// is null, nothing is synchronised and the initial result is returned.
        /// </summary>
        public ResultObject SynchronizeO365Users(int itemId, bool deleteUnmatchedUsers)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_O365_USERS");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                // The early return still passes through the finally block, so the task is
                // completed with this error.
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // These local users are what the provider receives and what the missed-user and
                // object-id steps below are matched against.
                var syncedUsers = _organizationController.Value.GetOrganizationO365Users(itemId);
                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosServiceId = this.GetMosServiceId(organization.PackageId);


                if (mosServiceId != 0 && orgSettings != null)
                {
                    if (orgSettings.TenantId != null)
                    {
                        var sp = this.GetMicrosoftOnlineServices(mosServiceId);
                        var azureUsers = sp.SynchronizeO365Users(orgSettings, syncedUsers.ToArray(), deleteUnmatchedUsers);
                        // From here on the provider's result carries the messages and success flag
                        // reported for the whole task.
                        result = azureUsers.Result;

                        // Reset O365 status and mark users missed in AAD
                        var missedUsers = syncedUsers.Where(x =>
                            azureUsers.UsersList.All(au => !au.AzureObjectId.Equals(x.AzureObjectId, StringComparison.InvariantCultureIgnoreCase)) &&
                            azureUsers.UsersList.All(au => !au.UserPrincipalName.Equals(x.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase))
                        ).ToList();

                        // Every synced account is reset to false first; only after that are the
                        // missed ones set back to true, so the flag ends up true exactly for users
                        // the tenant no longer returned.
                        foreach (OrganizationUser syncedUser in syncedUsers)
                        {
                            _dataProvider.Value.UpdateExchangeAccountO365Status(syncedUser.AccountId, false);
                        }

                        // A user counts as missed when no returned Azure user has its object id
                        // and none has its UPN, both compared case-insensitively.
                        if (missedUsers.Any())
                        {
                            // Licenses and statistics are read once before the loop and are not
                            // re-read after any quantity update inside it.
                            var localLicenses = GetOrganizationO365Licenses(itemId, true).ToList();
                            var localStatistics = GetO365LicenseStatistics(itemId, true);
                            foreach (var user in missedUsers)
                            {
                                _dataProvider.Value.UpdateExchangeAccountO365Status(user.AccountId, true);
                                result.InfoMessages.Add("'" + user.UserPrincipalName + "' is missed in ADD and marked in Active Users List");

                                // With a full-quota subscription the tenant quantities are left
                                // alone and only the local license rows below are removed.
                                if (!orgSettings.FullQuotaSubscription)
                                {
                                    var userLicenses = localLicenses.Where(l => l.AccountId == user.AccountId).ToList();
                                    foreach (var license in userLicenses)
                                    {
                                        // The statistics entry is picked by matching its
                                        // OfferIdsChain to the license's OfferId, ignoring case; a
                                        // license with no entry changes nothing on the tenant.
                                        var statItem = localStatistics.Items.FirstOrDefault(s => s.OfferIdsChain.Equals(license.OfferId, StringComparison.OrdinalIgnoreCase));
                                        // Quantity is reduced only while purchased seats exceed
                                        // assigned ones. Example: TotalPartner 5, Assigned 3 sets
                                        // the quantity to 4; TotalPartner 1, Assigned 0 keeps
                                        // quantity 1 and suspends the subscription instead.
                                        if (statItem != null && statItem.TotalPartner > statItem.Assigned)
                                        {
                                            if (statItem.TotalPartner > 1)
                                            {
                                                sp.UpdateSubscriptionQuantity(orgSettings, statItem.Id, statItem.TotalPartner - 1, SubscriptionStateAction.NoAction);
                                                result.InfoMessages.Add(String.Format("'{0}' subscription qty decreased to {1}", statItem.Name, statItem.TotalPartner - 1));
                                            }
                                            else
                                            {
                                                sp.UpdateSubscriptionQuantity(orgSettings, statItem.Id, 1, SubscriptionStateAction.Suspend);
                                                result.InfoMessages.Add("'" + statItem.Name + "' subscription suspended");
                                            }
                                        }
                                    }
                                    // The message is added only when the user had license rows,
                                    // but the removal below runs for every missed user regardless
                                    // of quota mode.
                                    if (userLicenses.Any())
                                    {
                                        result.InfoMessages.Add("'" + user.UserPrincipalName + "' local licenses info deleted");
                                    }
                                }

                                // Delete license info for user
                                _dataProvider.Value.RemoveAllO365UserLicenses(user.AccountId);
                            }
                        }
                        // restore Azure ObjectId (if missed) that stored in database (ES) for accounts corresponding by UPN        
                        this.RestoreAzureObjectIdValues(syncedUsers, azureUsers.UsersList);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // The exception is recorded in the result, which makes IsSuccess false, so the
                // finally block completes the task with the error and the method returns it rather
                // than throwing.
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_USERS", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }
            return result;
        }

        /// <summary>
        /// For each local user, takes the first Azure account whose object id matches, or whose UPN
        /// equals the user's UPN or primary email address, all ignoring case. When that account's
        /// object id differs from the stored one, it is written both to the user object and to the
        /// database. A null Azure list changes nothing.
        /// </summary>
        private void RestoreAzureObjectIdValues(List<OrganizationUser> users, ExchangeAccount[] azureUsers)
        {
            foreach (OrganizationUser user in users)
            {
                ExchangeAccount syncedUser = azureUsers != null ?
                    azureUsers.FirstOrDefault(au => String.Equals(au.AzureObjectId, user.AzureObjectId, StringComparison.InvariantCultureIgnoreCase) ||
                        String.Equals(au.UserPrincipalName, user.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase) ||
                        String.Equals(au.UserPrincipalName, user.PrimaryEmailAddress, StringComparison.InvariantCultureIgnoreCase)) :
                    null;
                // The comparison is case-sensitive, so an id differing only in letter case is
                // rewritten with the Azure casing.
                if (syncedUser != null && user.AzureObjectId != syncedUser.AzureObjectId)
                {
                    user.AzureObjectId = syncedUser.AzureObjectId;
                    this.UpdateExchangeAccountAzureObjectId(user.AccountId, user.AzureObjectId);
                }
            }
        }

        /// <summary>
        /// Public pass-through that stores the object id for one account through the data provider.
        /// </summary>
        public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
        {
            _dataProvider.Value.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
        }

        /// <summary>
        /// Pushes one account's attributes to the tenant, then sets its password-never-expires
        /// flag. The returned result is the one from the password call. Unlike
        /// SynchronizeO365Users, exceptions are rethrown after being logged.
        /// </summary>
        public ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UPDATE_O365_USER_ATTRIBUTES");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // An empty manager name means no manager, so null is passed for the manager's UPN
                // and object id below.
                var localManager = String.IsNullOrEmpty(managerAccountName) ? null : _exchangeServerController.Value.GetAccountByAccountNameWoId(managerAccountName);

                var localAccount = _exchangeServerController.Value.GetAccount(itemId, accountId, true);
                // Set before the O365 check so that an account not linked to Office 365 returns as
                // a success and the task completes without an error.
                result.IsSuccess = true;
                if (!localAccount.IsO365Account)
                    return result;

                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var sp = this.GetMicrosoftOnlineServices(this.GetMosServiceId(organization.PackageId));
                // The account's UPN and object id come from the local record, not from orgUser, so
                // the tenant user is located by the stored link. orgSettings is dereferenced here,
                // so missing settings end up in the catch block.
                sp.SyncUserAttributesFromOrgUser(orgUser, localAccount.UserPrincipalName, localAccount.AzureObjectId,
                    localManager?.UserPrincipalName, localManager?.AzureObjectId,
                    orgSettings, orgSettings.SyncImmutableId);
                // Overwrites result with the password call's outcome, which then decides how the
                // finally block completes the task.
                result = sp.SetO365UserPasswordNeverExpireUsingObjectId(localAccount.UserPrincipalName, localAccount.AzureObjectId, orgSettings, orgUser.PasswordNeverExpires);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_O365_USER_ATTRIBUTES", ex);
                // Whatever WriteError returns is thrown, and the finally block still completes the
                // task with the recorded error first.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }
            return result;
        }

        /// <summary>
        /// Not run as a task: a missing organization throws straight to the caller. Lists tenant
        /// users that could be imported, each optionally annotated with mailbox addresses outside
        /// the organization's domains.
        /// </summary>
        public List<ExchangeAccount> GetO365UsersForImport(int itemId)
        {

            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var syncedUsers = _organizationController.Value.GetOrganizationO365Users(itemId);
            var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            var mosServiceId = this.GetMosServiceId(organization.PackageId);

            // Every tenant user is fetched, and the filters below narrow the list in memory.
            var azureUsers = GetMicrosoftOnlineServices(mosServiceId).GetAllO365Users(orgSettings).ToList();

            // A tenant user is kept only if it differs from every local synced user both by object
            // id and by lower-cased UPN; a match on either one excludes it.
            azureUsers = azureUsers.Where(x => syncedUsers.All(z => z.AzureObjectId != x.AzureObjectId && z.UserPrincipalName.ToLower() != x.UserPrincipalName.ToLower())).ToList();

            // Drops any user whose upper-cased UPN contains EXT, so the check ignores letter case.
            azureUsers = azureUsers.Where(x => !x.UserPrincipalName.ToUpper().Contains("EXT")).ToList();

            // Loaded once and reused for every user's address check below.
            var organizationDomains = _organizationController.Value.GetOrganizationDomains(itemId, true);

            foreach (var user in azureUsers)
            {
                try
                {
                    // One lookup per remaining tenant user, by its Azure object id.
                    var exchangeOnlineEmailAddress = _exchangeOnlineController.Value.GetMailboxEmailAddress(itemId, user.AzureObjectId);

                    var domains = exchangeOnlineEmailAddress.Where(address =>
                    {
                        // Takes the text after the first '@'; an address without '@' throws, which
                        // the catch below turns into no annotation for that user.
                        var domain = address.EmailAddress.Split('@')[1];
                        // An address counts as external when its domain equals none of the
                        // organization's domain names, ignoring case.
                        return organizationDomains.All(d => !d.DomainName.Equals(domain, StringComparison.InvariantCultureIgnoreCase));
                    }).ToList();

                    if (domains.Any())
                    {
                        // Joins the external addresses, lower-cased and with "smtp:" removed.
                        // Example: "SMTP:a@x" and "smtp:b@y" give "a@x; b@y; ", which Trim and
                        // TrimEnd(';') turn into "a@x; b@y", stored as "External emails: a@x;
                        // b@y".
                        user.AlternateEmailAddress = "External emails: " + domains.Aggregate("", (s, address) => s + address.EmailAddress.ToLowerInvariant().Replace("smtp:", "") + "; ").Trim().TrimEnd(';');
                    }
                }
                catch (Exception)
                {
                    // A failed lookup or address split only skips the annotation; the user stays
                    // in the returned list.
                    continue;
                }

            }

            // Returns the filtered users; only those with external addresses have
            // AlternateEmailAddress set here.
            return azureUsers;
        }
    }
}
