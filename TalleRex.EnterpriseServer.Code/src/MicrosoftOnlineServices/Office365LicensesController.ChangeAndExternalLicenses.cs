/*
 * Runs the bulk Office 365 license operations for an organization: swapping one offer's SKU for
 * another per user, assigning a license or an external license in retried batches, and lowering a
 * subscription's seat count when assignments fail. Each path calls the
 * MicrosoftOnlineServicesProxy first and only then mirrors a success into the local store through
 * _dataProvider. After that it refreshes four identity-protection settings for the account and
 * writes an audit entry. Per-user outcome lives in BulkAssignResultItem.StatusCode, where an empty
 * value means success and any text means failure. The caller's result list is the lookup source
 * for AccountId by user principal name, so it must hold every UPN the service reports back. The
 * same O365UserLicense instance is reused and overwritten for each user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

using TalleRex.Core.Server.Client;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AuditLog;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        #region Service methods

        /// <summary>
        /// Changes users one at a time rather than in a batch, and returns only the items that
        /// ended with a non-empty StatusCode, so an empty list means every user was changed.
        /// </summary>
        private List<BulkAssignResultItem> ChangeLicenseForUsers(O365UserLicense licenseToAdd, O365Offer newLicenseOffer,
            O365Offer oldLicenseOffer, IEnumerable<BulkAssignResultItem> resultItems,
            MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings, Organization org)
        {
            ArgumentNullException.ThrowIfNull(licenseToAdd);
            ArgumentNullException.ThrowIfNull(newLicenseOffer);
            ArgumentNullException.ThrowIfNull(oldLicenseOffer);
            ArgumentNullException.ThrowIfNull(resultItems);

            // The SKU id is the last '/'-separated segment of OfferUrl, so a URL ending in
            // '/<guid>' gives that guid; a segment that is not a GUID throws FormatException here,
            // before any user is touched.
            string[] newLicenseOfferId = newLicenseOffer.OfferUrl.Split('/');
            Guid towSkuIdForAdd = new Guid(newLicenseOfferId[newLicenseOfferId.Length - 1]);

            string[] oldLicenseOfferId = oldLicenseOffer.OfferUrl.Split('/');
            Guid skuIdForRemove = new Guid(oldLicenseOfferId[oldLicenseOfferId.Length - 1]);

            // Materialising once avoids enumerating resultItems twice, because the loop and the
            // final filter both read the same item objects whose StatusCode the loop sets.
            var items = resultItems as List<BulkAssignResultItem> ?? resultItems.ToList();
            foreach (var item in items)
            {
                // Progress advances once per user, whether the change succeeds or fails.
                _taskManager.IndicatorCurrent++;

                // Change license
                Guid skuGuid;
                try
                {
                    _taskManager.Write(
                        $"ChangeUserO365License: Account='{item.UserPrincipalName}', " +
                        $"'{oldLicenseOffer.DisplayName}' -> '{newLicenseOffer.DisplayName}', " +
                        $"skuIdForAdd='{towSkuIdForAdd}', skuIdForRemove='{skuIdForRemove}' " +
                        $"Attempt");

                    // The SKU returned by the service, not towSkuIdForAdd, is what gets stored
                    // locally and audited below.
                    skuGuid = mos.ChangeUserLicenseBySkuId(item.UserPrincipalName,
                        item.ObjectId,
                        o365Settings,
                        towSkuIdForAdd,
                        skuIdForRemove);

                    _taskManager.Write("ChangeUserO365License: License changed");

                    // The audit entry pairs the new SKU and offer name with the removed SKU and
                    // old offer name as previous content; it sits inside the try, so an exception
                    // here also marks the user as failed.
                    _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.OrgUser, item.AccountId.ToString(CultureInfo.InvariantCulture),
    ObjectAuditLogActionType.Update, "Change O365 Licenses", content: new O365ChangeLicenseAuditContent
    {
        SkuId = skuGuid,
        OfferName = newLicenseOffer.DisplayName
    },
    prevContent: () => new O365ChangeLicenseAuditContent
    {
        SkuId = skuIdForRemove,
        OfferName = oldLicenseOffer.DisplayName
    });
                }
                catch (Exception ex)
                {
                    // On any failure the user keeps their existing local license records, because
                    // continue skips the delete/add and the follow-up updates below.
                    item.StatusCode = "Error. " + ex.Message;
                    _taskManager.WriteWarning($"{item.UserPrincipalName}. {ex}");
                    continue;
                }

                //remove
                var removedItem = _microsoftOnlineServicesController.Value.GetUserO365Licenses(org.Id, item.AccountId, true, false)
                    .Find(l => l.OfferId.EqualsCI(oldLicenseOffer.OfferId));
                // Only the first local record whose OfferId matches the old offer
                // case-insensitively is deleted; if none matches, the new record is still added.
                if (removedItem != null)
                {
                    _dataProvider.DeleteO365UserLicense(removedItem.Id);
                }

                //add
                licenseToAdd.SkuId = skuGuid;
                // The one licenseToAdd object is rewritten for every user, so SkuId, AccountId and
                // ItemId must be set before each AddO365UserLicense call.
                licenseToAdd.AccountId = item.AccountId;
                licenseToAdd.ItemId = org.Id;
                _dataProvider.AddO365UserLicense(licenseToAdd);
                
                // Identity-protection settings are refreshed only after the local license record
                // changed, and in this fixed order for every user.
                _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(org.Id, item.AccountId);
                _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(org.Id, item.AccountId);
                _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(org.Id, item.AccountId);
                _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(org.Id, item.AccountId);

                // The Exchange Online plan is disabled only when the organization has not opted
                // out through NotDisableExchangeOnlineWhenExchangeOnPrimiseExists and on-premise
                // mailboxes are enabled.
                if (!o365Settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists &&
                    _microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                {
                    _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(licenseToAdd, licenseToAdd.SkuId);
                }
            }
            // Any item carrying a StatusCode is returned, including one that already had a status
            // before this call.
            return items.Where(x => !string.IsNullOrEmpty(x.StatusCode)).ToList();
        }

        /// <summary>
        /// Releases one seat per failed assignment on the subscription paid by the partner account;
        /// it does nothing when no subscription matches or nothing failed.
        /// </summary>
        private void UndoSubscriptionQuantityForUsersWithFailLicensesAssignment(MosSubscription[] subscriptions,
            string partnerAccountId,
            MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings,
            ICollection<BulkAssignResultItem> notAssignedItems, int quotaAllocatedValue, int itemId,
            O365Offer offer)
        {
            // partnerAccountId must parse as a GUID; a bad value throws here, outside the try
            // below, so it reaches the caller.
            var subscription = Array.Find(subscriptions, x => x.Payer == new Guid(partnerAccountId));
            if (subscription == null || notAssignedItems.Count == 0)
            {
                return;
            }

            // Example: QuantityOrigin 10 with 3 failures gives 7 and no state change;
            // QuantityOrigin 2 with 5 failures clamps -3 to 0 and requests Suspend.
            var newQuantity = Math.Max(subscription.QuantityOrigin - notAssignedItems.Count, 0);
            var newState = newQuantity == 0
                ? SubscriptionStateAction.Suspend
                : SubscriptionStateAction.Nothing;

            try
            {
                // When the computed quantity is 0 the service is sent 1 together with Suspend,
                // while the log line still reports 0.
                SetSubscriptionQuantity(mos, settings, itemId, offer, subscription,
                    newQuantity == 0 ? 1 : newQuantity, newState, quotaAllocatedValue);
                _taskManager.Write(
                    $"Released {notAssignedItems.Count} seat(s) for failed assignments; " +
                    $"'{subscription.FriendlyName}' quantity set to {newQuantity}.");
            }
            catch (Exception ex)
            {
                // A failure here is only logged, not rethrown, so the surrounding assignment
                // result is still returned to the caller.
                _taskManager.WriteError(ex,
                    $"Could NOT release {notAssignedItems.Count} seat(s) bought for failed assignments on " +
                    $"'{subscription.FriendlyName}'. The subscription may be paying for unassigned seats.");
            }
        }

        /// <summary>
        /// Sends the batch up to five times, resending only the users the service reported as
        /// failed, with a 5-second pause after each call that leaves failures.
        /// </summary>
        private List<BulkAssignResultItem> AssignLicenseToUsers(O365UserLicense license, List<BulkAssignResultItem> itemsToAssign,
            MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings, O365Offer licenseOffer,
            List<BulkAssignResultItem> result, Organization org)
        {
            var upnWithConsentAppError = new List<BulkAssignResultItem>();
            var attempts = 0;
            while (attempts < 5 && itemsToAssign.Count != 0)
            {
                var resultFromMos = mos.AssignLicenseToUsers(
                    itemsToAssign.Select(x =>
                        new TalleRex.Providers.Base.HostedSolution.OrganizationUser
                        {
                            UserPrincipalName = x.UserPrincipalName,
                            AzureObjectId = x.ObjectId
                        }).ToArray(),
                    settings, licenseOffer);

                // Settings are read again on every pass by license.ItemId and are used only for
                // the app install decision below.
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(license.ItemId);

                var itemsWithValidSkuAndAccountId = resultFromMos.Items.Where(x => string.IsNullOrEmpty(x.StatusCode));
                foreach (BulkAssignResultItem validItem in itemsWithValidSkuAndAccountId)
                {
                    // The SKU comes from the batch result, and the AccountId is found in result by
                    // case-insensitive UPN; First throws InvalidOperationException if the UPN is
                    // absent.
                    license.SkuId = resultFromMos.SkuId;
                    license.AccountId = result.First(x => x.UserPrincipalName.Equals(validItem.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase))
                        .AccountId;

                    _dataProvider.AddO365UserLicense(license);
                    _taskManager.Write($"License {license.Name}/{license.OfferId} assigned to {validItem.UserPrincipalName}");

                    // update Identity Protection
                    _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(org.Id, license.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(org.Id, license.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(org.Id, license.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(org.Id, license.AccountId);

                    // Receives upnWithConsentAppError, the list that is read after all retries to
                    // set the Teams status code.
                    ExtraLicenseAssignFixing(license, settings, org, upnWithConsentAppError, validItem);

                    InstallTelrivanIfNeeded(license, o365Settings, validItem.ObjectId);

                    _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.OrgUser, license.AccountId.ToString(CultureInfo.InvariantCulture),
                        ObjectAuditLogActionType.Update, "Assign O365 License", content: new O365AssignLicenseAuditContent
                        {
                            SkuId = license.SkuId,
                            Name = license.Name,
                            OfferId = license.OfferId
                        });
                }
                // The next pass works only on the items the service returned with a status; items
                // it did not return drop out of the retry loop.
                itemsToAssign = resultFromMos.Items.Where(x => !string.IsNullOrEmpty(x.StatusCode)).ToList();
                if (itemsToAssign.Count != 0)
                {
                    // The pause runs even after the last allowed attempt, so a batch that never
                    // succeeds adds five pauses before the method returns.
                    Thread.Sleep(5000);
                    attempts++;
                }
            }
            // Applied after all retries, this overwrites the StatusCode in result for each
            // collected UPN, matched case-insensitively.
            foreach (var upnTeamsError in upnWithConsentAppError.Select(i => i.UserPrincipalName))
            {
                result.First(x => x.UserPrincipalName.EqualsCI(upnTeamsError)).StatusCode =
                    "Error.MOS_ADD_O365_LICENSE_TO_USER_TEAMS_USEPLAN";
            }
            // Holds the users still failing after the final attempt; it is empty when everyone
            // succeeded.
            return itemsToAssign;
        }

        /// <summary>
        /// Installs the app for the account only when an Azure object id is present and the
        /// organization enables it; consent is added only after installing and only if
        /// ConsentTelrivanAppForAllUsers is set.
        /// </summary>
        private void InstallTelrivanIfNeeded(O365UserLicense license, OrganizationO365Settings orgSettings,
            string azureObjectId)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(azureObjectId) &&
                    orgSettings != null && orgSettings.InstallTelrivanForNewUsers)
                {
                    // The async bot calls are waited on synchronously, so each user's install
                    // finishes before the next user is processed.
                    _botController.Value.AddTeamsAppForOrganizationUserIfNeeded(license.ItemId, license.AccountId)
                        .GetAwaiter()
                        .GetResult();

                    if (orgSettings.ConsentTelrivanAppForAllUsers)
                    {
                        _botController.Value.AddOrUpdateTeamsAppConsentForOrganizationUser(license.ItemId, license.AccountId)
                            .GetAwaiter()
                            .GetResult();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so one failed install does not stop the
                // remaining assignments.
                _taskManager.WriteError(ex,
                    $"Unable to install Telrivan app for Account: {license.AccountId} OrgItemId: {license.ItemId}");
            }
        }

        /// <summary>
        /// Adds external Microsoft 365 license to users
        /// </summary>
        /// <param name="license">O365 license</param>
        /// <param name="accountIds">Array of Ids of License users accounts</param>
        /// <returns>Add operation result</returns>
        private BulkAssignResultItem[] AddO365ExternalLicenseToUsers(O365UserLicense license, int[] accountIds)
        {
            var result = new List<BulkAssignResultItem>();
            // result starts empty and is replaced inside the action, so the returned array is
            // whatever the variable holds when RunActionInsideTask returns.
            _taskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "ADD_EXTERNAL_LICENSE_TO_USERS", () =>
            {
                _taskManager.Write(Newtonsoft.Json.JsonConvert.SerializeObject(license, Newtonsoft.Json.Formatting.Indented));
                var org = GetOrganization(license.ItemId);
                var licenseOffer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);

                // The license's Name is overwritten with the offer display name before preparation
                // and storage.
                license.Name = licenseOffer.DisplayName;
                result = PrepareItemsForProcessing(license, accountIds, false, ActionType.AddExternal);
                // Only users that preparation left without a StatusCode are sent to the service;
                // the rest keep their preparation status in result.
                var itemsToAssign = result.Where(x => string.IsNullOrEmpty(x.StatusCode)).ToList();

                // proceed with bulk assign operation
                if (itemsToAssign.Count != 0)
                {
                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value
                        .GetMicrosoftOnlineService(out var settings, org.Id);
                    var itemWithAssignErrors =
                        AssignExternalLicenseToUsers(license, mos, itemsToAssign, settings, licenseOffer, result, org);
                    if (itemWithAssignErrors.Count != 0)
                    {
                        foreach (BulkAssignResultItem item in itemWithAssignErrors)
                        {
                            // Error statuses are copied back by exact, case-sensitive UPN match,
                            // unlike the case-insensitive lookup used while assigning.
                            result.First(x => x.UserPrincipalName == item.UserPrincipalName).StatusCode = item.StatusCode;
                        }
                    }
                }
            }, false);
            return result.ToArray();
        }

        /// <summary>
        /// Mirrors AssignLicenseToUsers but allows up to 20 calls, audits through
        /// AuditLicenseAssigned, writes no per-user task line and installs no app.
        /// </summary>
        private List<BulkAssignResultItem> AssignExternalLicenseToUsers(O365UserLicense license, MicrosoftOnlineServicesProxy mos,
            List<BulkAssignResultItem> itemsToAssign, OrganizationO365Settings settings, O365Offer licenseOffer,
            List<BulkAssignResultItem> result, Organization org)
        {
            var upnWithConsentAppError = new List<BulkAssignResultItem>();
            var attempts = 0;
            while (attempts < 20 && itemsToAssign.Count != 0)
            {
                var resultFromMos = mos.AssignLicenseToUsers(
                    itemsToAssign.Select(x =>
                        new TalleRex.Providers.Base.HostedSolution.OrganizationUser
                        {
                            UserPrincipalName = x.UserPrincipalName,
                            AzureObjectId = x.ObjectId
                        }).ToArray(),
                    settings, licenseOffer);
                var itemsWithValidSkuAndAccountId = resultFromMos.Items.Where(x => string.IsNullOrEmpty(x.StatusCode));
                foreach (BulkAssignResultItem validItem in itemsWithValidSkuAndAccountId)
                {
                    // SkuId and AccountId are rewritten on the shared license object for each
                    // successful user before it is stored.
                    license.SkuId = resultFromMos.SkuId;
                    license.AccountId = result.First(x =>
                            x.UserPrincipalName.Equals(validItem.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase))
                        .AccountId;

                    _dataProvider.AddO365UserLicense(license);
                    AuditLicenseAssigned(null, license.AccountId, licenseOffer.DisplayName, license.OfferId, false);

                    // update Identity Protection
                    _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(org.Id, license.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(org.Id, license.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(org.Id, license.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(org.Id, license.AccountId);

                    ExtraLicenseAssignFixing(license, settings, org, upnWithConsentAppError, validItem);
                }
                itemsToAssign = resultFromMos.Items.Where(x => !string.IsNullOrEmpty(x.StatusCode)).ToList();
                if (itemsToAssign.Count != 0)
                {
                    // With 20 attempts the pauses alone can add up to 100 seconds for a batch that
                    // keeps failing.
                    Thread.Sleep(5000);
                    attempts++;
                }
            }
            foreach (BulkAssignResultItem itemsWithTeamsError in upnWithConsentAppError)
            {
                // Here the UPN match is case-sensitive, so a casing difference between result and
                // the service response makes First throw.
                result.First(x => x.UserPrincipalName == itemsWithTeamsError.UserPrincipalName).StatusCode =
                    "Error.MOS_ADD_O365_LICENSE_TO_USER_TEAMS_USEPLAN";
            }
            return itemsToAssign;
        }

        #endregion
    }
}
