/*
 * Reconciles an organization's users with the contacts of its ConnectWise company during a contact
 * sync and collects report items for what could not be synced. The VIP helpers compare last-update
 * times to decide which side wins: they either put the user's flag into the outgoing contact
 * payload or copy the contact's flag back onto the user. The deleted-users pass updates the
 * ConnectWise contact of each deleted user whose address no active user still holds. The
 * not-matched pass gathers every active and deleted user address across a customer's organizations
 * and flags contacts in a known domain that match none of them. The risky-users pass selects Azure
 * AD users at risk that are not yet recorded and hands them on; throughout, testMode skips the
 * writes made in this code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        private void PopulateCompanyContactVipCustomFieldWithUpdate(OrganizationUser user, ConnectWiseApiSystemUserDefinedField connectWiseContactVipCustomField, ConnectWiseApiCompanyContact connectWiseCompanyContact, ConnectWiseApiCompanyContact contactData, bool testMode)
        {
            // Without a configured VIP field nothing is synced and nothing is logged, so
            // contactData is left untouched.
            if (connectWiseContactVipCustomField == null)
                return;

            // The user's time is the later of its last update and its MFA exclusion change, so
            // either kind of edit can make the local value win.
            var userLastUpdateUtc = GetActiveUserLastUpdatedDateTime(user);

            var sourceApplicationForUpdate =
                GetActiveUsersSourceApplicationForUpdate(userLastUpdateUtc, connectWiseCompanyContact.LastUpdated?.DateTime);
            // When Cynedex wins, the user's IsVIP is written into the outgoing contact payload and
            // the contact's current value is never read. This replaces any CustomFields array
            // already on contactData, so the VIP field must be the only custom field sent.
            if (sourceApplicationForUpdate == ConnectWiseSyncContactsReportDataItemApplication.Cynedex)
            {
                contactData.CustomFields = new[]
                {
                    new ConnectWiseApiCustomFieldValue
                    {
                        Id = connectWiseContactVipCustomField.Id,
                        Value = user.IsVIP
                    }
                };
                return;
            }

            // CustomFields may be null on the fetched contact; the null-conditional turns that
            // into the same not-found path as a missing id.
            var connectWiseCompanyContactVipCustomFieldValueObject = connectWiseCompanyContact.CustomFields
                ?.FirstOrDefault(x => x.Id == connectWiseContactVipCustomField.Id);

            if (connectWiseCompanyContactVipCustomFieldValueObject == null)
            {
                // A missing field only logs a warning: neither side is changed and no report item
                // is produced.
                _taskManager.WriteWarning(
                    $"Cannot find VIP custom field at ConnectWise Contact by id:'{connectWiseContactVipCustomField.Id}'. ContactId:{connectWiseCompanyContact.Id}.");
                return;
            }

            bool connectWiseCompanyContactVipCustomFieldValue;

            // Only a real boolean can win for ConnectWise. A null, a string such as "true", or any
            // other type falls back to pushing the local flag, even though the timestamps favoured
            // ConnectWise.
            if (connectWiseCompanyContactVipCustomFieldValueObject.Value is bool booleanValue)
            {
                connectWiseCompanyContactVipCustomFieldValue = booleanValue;
            }
            else
            {
                _taskManager.Write(
                    $"The VIP custom field at ConnectWise Contact is empty or not bool:'{connectWiseCompanyContactVipCustomFieldValueObject.Value}'." +
                    $"The source of update will be CYNEDEX. ContactId:{connectWiseCompanyContact.Id}.");
                contactData.CustomFields = new[]
                {
                    new ConnectWiseApiCustomFieldValue
                    {
                        Id = connectWiseContactVipCustomField.Id,
                        Value = user.IsVIP
                    }
                };
                return;
            }

            // Test mode stops only the local write below; the payload paths above still set
            // contactData in test mode.
            if (testMode)
                return;

            // The user is written only when the flags differ, so a matching value causes no update
            // call.
            if (connectWiseCompanyContactVipCustomFieldValue != user.IsVIP)
            {
                // The async call is run on the thread pool and waited on, so the method returns
                // only after the write has finished, and a failure surfaces from Wait wrapped in
                // an AggregateException.
                Task.Run(async () =>
                {
                    await _organizationController.Value.SetOrganizationUserIsVip(
                        user.ItemId,
                        user.AccountId,
                        connectWiseCompanyContactVipCustomFieldValue);
                }).Wait();
            }
        }

        /// <summary>
        /// A missing date on either side always picks Cynedex. Otherwise the comparison is strict,
        /// so equal timestamps go to ConnectWise. For example, 10:00 against 10:00 returns
        /// ConnectWise, and 10:01 against 10:00 returns Cynedex.
        /// </summary>
        private ConnectWiseSyncContactsReportDataItemApplication GetActiveUsersSourceApplicationForUpdate(DateTime? userLastUpdate, DateTime? companyContactLastUpdate)
        {
            // The two sides are checked separately, so a contact without LastUpdated makes the
            // local value win even when the user has a timestamp.
            if (!userLastUpdate.HasValue || !companyContactLastUpdate.HasValue)
            {
                _taskManager.Write(
                    $"Last update date doesn't exist in one application. CYNEDEX will be used as a source.");

                return ConnectWiseSyncContactsReportDataItemApplication.Cynedex;
            }

            if (userLastUpdate > companyContactLastUpdate)
            {
                return ConnectWiseSyncContactsReportDataItemApplication.Cynedex;
            }

            return ConnectWiseSyncContactsReportDataItemApplication.ConnectWise;
        }

        /// <summary>
        /// Returns the later of the user's last update and its MFA exclusion update, so a
        /// compliance change alone counts as a user edit. For example, with a last update at 09:00
        /// and an exclusion change at 11:30, the result is 11:30. Only the exclusion time is
        /// converted with ToUniversalTime. A null user yields null, which makes the caller pick
        /// Cynedex.
        /// </summary>
        private static DateTime? GetActiveUserLastUpdatedDateTime(OrganizationUser user)
        {
            // With no last update and no exclusion date, the result stays null.
            DateTime? userLastUpdateUtc = user?.LastUpdatedDateTime?.DateTime;

            if (user?.ExclusionReasonMFAComplianceUpdatedOn != null)
            {
                var exclusionReasonMFAComplianceUpdatedOnUtc = user.ExclusionReasonMFAComplianceUpdatedOn.Value.ToUniversalTime();

                // A null last update is replaced outright, because comparing against null would
                // otherwise keep the null.
                if (userLastUpdateUtc == null || exclusionReasonMFAComplianceUpdatedOnUtc > userLastUpdateUtc)
                    userLastUpdateUtc = exclusionReasonMFAComplianceUpdatedOnUtc;
            }

            return userLastUpdateUtc;
        }

        private List<ConnectWiseSyncContactsReportDataItem> RunDeletedUsersSyncToConnectWise(
            int orgId,
            PackageContext packageContext,
            ServiceLevel[] serviceLevels,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            bool testMode)
        {
            // The result list receives only failures; users that are skipped or updated
            // successfully add nothing to it.
            _taskManager.Write($"Start sync of deleted users. Org Id:{orgId}.");

            var resultList = new List<ConnectWiseSyncContactsReportDataItem>();

            try
            {
                var deletedUsers = _organizationController.Value.GetOrganizationAllDeletedUsers(orgId).ToList();
                _taskManager.Write($"Deleted Users Count: {deletedUsers.Count}.");

                // Returning before the active-user query avoids that load when there is nothing to
                // sync.
                if (!deletedUsers.Any())
                    return resultList;

                // Loaded once and searched for each deleted user, so an address that has been
                // reused by an active account is not reported as deleted.
                var activeUsers =
                    _organizationController.Value.GetOrganizationAllUsersOptimized(orgId).ToList();

                foreach (var user in deletedUsers)
                {
                    try
                    {
                        // Users without an address cannot be matched to a contact and are skipped
                        // silently.
                        if (string.IsNullOrWhiteSpace(user.PrimaryEmailAddress))
                            continue;

                        // The active-side address is trimmed and the comparison ignores case,
                        // while the deleted user's address is compared as stored.
                        if (activeUsers.Any(x => string.Equals(x.PrimaryEmailAddress?.Trim(), user.PrimaryEmailAddress,
                            StringComparison.InvariantCultureIgnoreCase)))
                            continue;

                        var userServiceLevel = _organizationController.Value.GetUserServiceLevel(
                            user, serviceLevels, packageContext);

                        // A user with no resolved service level is still synced; only a level that
                        // disables contact sync causes a skip.
                        if (userServiceLevel != null && userServiceLevel.ConnectWiseContactsSyncDisabled)
                        {
                            _taskManager.Write(
                                $"User skipped because sync disabled for Service Level:'{userServiceLevel.LevelName}'. Account Id: {user.AccountId}.");
                            continue;
                        }

                        // In test mode the filters above still run, but no update is sent and no
                        // report item is added.
                        if (!testMode)
                        {
                            _connectWiseController.Value.UpdateConnectWiseContactForDeletedUserInternal(
                                connectWisePolicySettings, connectWiseApiClient, connectWiseCompany, user);
                        }
                    }
                    catch (ApiException ex)
                    {
                        _taskManager.WriteWarning(
                           $"Error on sync deleted user with account id: '{user.AccountId}'. Exception:'{ex}'.");

                        resultList.Add(new ConnectWiseSyncContactsReportDataItem
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.DeletedUser,
                            Action = ConnectWiseSyncContactsReportDataItemAction.NoAction,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            Identifier = user.PrimaryEmailAddress,
                            ErrorMessage = ParseConnectWiseApiException(ex)
                        });
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning(
                           $"Error on sync deleted user with account id: '{user.AccountId}'. Exception:'{ex}'.");

                        resultList.Add(new ConnectWiseSyncContactsReportDataItem
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.DeletedUser,
                            Action = ConnectWiseSyncContactsReportDataItemAction.NoAction,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            Identifier = user.PrimaryEmailAddress,
                            ErrorMessage = ex.Message
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-user loop, such as in either user query, is logged as
                // an error and the items gathered so far are still returned.
                _taskManager.WriteError(ex, $"Error on deleted users sync for organization id:{orgId}.");
            }

            return resultList;
        }

        private List<ConnectWiseSyncContactsReportDataItem> RunNotMatchedContactsSyncForCustomer(
            int customerId, string customerConnectWiseCompanyId, int[] orgIds, ConnectWiseApiClient connectWiseApiClient,
            bool syncContactsMarkNotMatchedAsInactive, bool testMode)
        {
            _taskManager.Write($"Start sync of not matched contacts. Customer Id:{customerId}.");

            var resultList = new List<ConnectWiseSyncContactsReportDataItem>();

            try
            {
                // The customer's stored identifier is resolved to a company first, and the
                // company's own Identifier is then used for the contact query.
                var cwCompany = connectWiseApiClient.GetCompany(customerConnectWiseCompanyId);
                if (cwCompany == null)
                {
                    _taskManager.WriteWarning(
                       $"Cannot find related ConnectWise company by identifier: '{customerConnectWiseCompanyId}'.");
                    return resultList;
                }

                var activeCompanyContacts = connectWiseApiClient.GetCompanyContacts(cwCompany.Identifier, false);
                _taskManager.Write($"Active Company Contacts Count: {activeCompanyContacts.Count()}.");

                // With no active contacts the user lists of the organizations are never loaded.
                if (!activeCompanyContacts.Any())
                    return resultList;

                // Built from every organization of the customer, covering both active and deleted
                // users. A contact only counts as matched if it matches someone in any of them.
                // The comparer ignores case, and null addresses can enter the set.
                var emailSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var orgId in orgIds)
                {
                    var activeUsers =
                        _organizationController.Value.GetOrganizationAllUsersOptimized(orgId);

                    _taskManager.Write($"Active Users Count: {activeUsers.Count}. Org Id:{orgId}");

                    var deletedUsers = _organizationController.Value.GetOrganizationAllDeletedUsers(orgId).ToList();
                    _taskManager.Write($"Deleted Users Count: {deletedUsers.Count}. Org Id:{orgId}");

                    emailSet.UnionWith(activeUsers.Select(a => a.PrimaryEmailAddress));
                    emailSet.UnionWith(deletedUsers.Select(a => a.PrimaryEmailAddress));
                }

                // Each contact is handled on its own, so an error on one becomes a report item and
                // the loop moves on to the next.
                foreach (var contact in activeCompanyContacts)
                {
                    try
                    {
                        RunNotMatchedContactSync(
                            connectWiseApiClient, syncContactsMarkNotMatchedAsInactive, resultList, contact, emailSet, testMode);
                    }
                    catch (ApiException ex)
                    {
                        _taskManager.WriteWarning(
                            $"Error on sync not matched contact with id: '{contact.Id}'. Exception:'{ex}'.");

                        RunNotMatchedContactsSyncAddResultItem(resultList, contact, ParseConnectWiseApiException(ex));
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning(
                            $"Error on sync not matched contact with id: '{contact.Id}'. Exception:'{ex}'.");

                        RunNotMatchedContactsSyncAddResultItem(resultList, contact, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the company or user lookups ends the pass and returns whatever was
                // collected before it.
                _taskManager.WriteError(ex, $"Error on not matched contacts sync for customer id:{customerId}.");
            }

            return resultList;
        }

        private static void RunNotMatchedContactSync(
            ConnectWiseApiClient connectWiseApiClient,
            bool syncContactsMarkNotMatchedAsInactive,
            ICollection<ConnectWiseSyncContactsReportDataItem> resultList,
            ConnectWiseApiCompanyContact contact, ICollection<string> emailSet, bool testMode)
        {
            // Contacts without an address, or with one that lacks '@', are ignored rather than
            // reported.
            if (string.IsNullOrWhiteSpace(contact.Email) || !contact.Email.Contains('@'))
                return;

            // Split takes the text between the first and the second '@', so only the first domain
            // part is compared.
            var contactEmailDomain = contact.Email.Split('@')[1];

            // The domain list is built from the shared set, skipping nulls and entries without
            // '@'. It is lazy and is enumerated again for every contact that reaches the check
            // below.
            var emailDomainSet = emailSet
                .Where(x => !string.IsNullOrWhiteSpace(x) && x.Contains('@'))
                .Select(x => x.Split('@')[1]);

            // A contact whose domain is used by no user at all is skipped silently. This limits
            // the pass to contacts that plausibly belong to the customer's own domains.
            if (!emailDomainSet.Contains(contactEmailDomain, StringComparer.OrdinalIgnoreCase))
                return;

            // A contact with no AllEmails is always reported and never marked inactive, whatever
            // the inactive setting is.
            if (contact.AllEmails == null || !contact.AllEmails.Any())
            {
                RunNotMatchedContactsSyncAddResultItem(
                    resultList, contact, $"Contact do not match Active / Deleted Users");
                return;
            }

            // emailSet is the case-insensitive HashSet built by the caller, so this lookup ignores
            // case. A contact counts as matched if any one of its addresses belongs to any user.
            if (!contact.AllEmails.Any(emailSet.Contains))
            {
                // Marking a contact inactive replaces the report item, so a contact deactivated
                // successfully does not appear in the report. In test mode the contact is reported
                // instead.
                if (syncContactsMarkNotMatchedAsInactive && !testMode)
                {
                    connectWiseApiClient.UpdateCompanyContactInactiveFlag(contact.Id, true);

                    return;
                }

                RunNotMatchedContactsSyncAddResultItem(
                    resultList, contact, $"Contact do not match Active / Deleted Users");
            }
        }

        private static void RunNotMatchedContactsSyncAddResultItem(
            ICollection<ConnectWiseSyncContactsReportDataItem> resultList,
            ConnectWiseApiCompanyContact contact, string errorMessage)
        {
            // Contact id, full name and primary address are combined into one line, such as "42
            // (First Last, …)". Blank name parts leave extra spaces in that line.
            var identifier = $"{contact.Id} ({contact.FirstName} {contact.LastName}, {contact.Email})";

            // No source, destination or action is set, so those properties keep their defaults for
            // this item type.
            resultList.Add(new ConnectWiseSyncContactsReportDataItem
            {
                Type = ConnectWiseSyncContactsReportDataItemType.NotMatchedContact,
                Identifier = identifier,
                ErrorMessage = errorMessage
            });
        }

        private ConnectWiseSyncTicketsInfoReportData RunRiskyUsersSyncForOrganization(int orgId,
            string customerConnectWiseCompanyId, ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings, OrganizationAzureSecuritySettings organizationAzureSecuritySettings, ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start risky users sync for organization id:{orgId}.");

            var resultSummary = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                // The second argument is passed as false, and the user list is logged before the
                // null check, so a null result logs an empty count.
                var riskyUsers = _microsoftOnlineServicesController.Value.GetRiskyUsers(orgId, false);
                _taskManager.Write($"Risky Users count:{riskyUsers?.Count}");

                if (riskyUsers == null || !riskyUsers.Any())
                    return resultSummary;

                // Only users whose risk state has a value equal to AtRisk are kept; users in any
                // other state, or with no state, are dropped.
                var riskyUsersAtRisk = riskyUsers
                    .Where(x => x.RiskState.EnumValue.HasValue && x.RiskState.EnumValue.GetValueOrDefault() ==
                        RiskyUserRiskStateEnum.AtRisk)
                    .ToList();

                var riskyUsersAtRiskIds = riskyUsersAtRisk.Select(x => x.Id).ToList();

                _taskManager.Write($"Risky Users 'At Risk' count:{riskyUsersAtRisk?.Count}");

                if (!riskyUsersAtRisk.Any())
                    return resultSummary;

                // Already-recorded entries are looked up by the at-risk ids only and are matched
                // on RiskyUserId, so a user who was handled before is not sent again.
                var existingConnectWiseRiskyUsers = _connectWiseController.Value.GetConnectWiseRiskyUsers(orgId, riskyUsersAtRiskIds);

                var existingConnectWiseRiskyUsersIds = existingConnectWiseRiskyUsers.Select(x => x.RiskyUserId).ToList();

                var riskyUsersAtRiskToBeProcessed = riskyUsersAtRisk.Where(x => !existingConnectWiseRiskyUsersIds
                .Contains(x.Id)).ToList();

                _taskManager.Write($"Risky Users to Sync Count: {riskyUsersAtRiskToBeProcessed.Count}.");

                // Only the users that are still unrecorded are passed on, and whatever items that
                // call returns are added to the summary.
                resultSummary.Items.AddRange(RunRiskyUsersSyncAddingToConnectWise(orgId, customerConnectWiseCompanyId, connectWiseApiClient,
                    connectWisePolicySettings, riskyUsersAtRiskToBeProcessed, organizationAzureSecuritySettings, inputData));

            }
            catch (Exception ex)
            {
                // The whole exception text is searched, including inner exceptions and the stack
                // trace, so a Forbidden anywhere in it is logged as a warning instead of an error.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning(
                        $"Risky users sync not authorized (tenant may lack required license). Organization id:{orgId}.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on risky users sync for organization id:{orgId}.");
                }
            }
            finally
            {
                // The finally block logs the end even on the early returns above and after a
                // caught exception.
                _taskManager.Write($"End risky users sync for organization id:{orgId}.");
            }
            // After an exception the summary keeps any items that were added before it, usually
            // none.
            return resultSummary;
        }
    }
}
