/*
 * Assigns a licence for one offer to one organization user and records it, and also finds license
 * tasks already running or scheduled for an item. For a non-external offer, AddO365LicenseToUser
 * runs inside a background task. It checks the quota and the partner's subscriptions, buys one
 * extra seat when the organization is not in full-quota mode, then assigns the licence with
 * retries and stores the record. It then sets the external email, identity protection rules and
 * the Exchange Online plan. A failure after the seat is bought is compensated by
 * ReleaseSeatReservation, which takes the seat back under the same subscription lock. External
 * offers take a shorter path with no quota check, no seat purchase and a single assignment call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Common;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Returns a result rather than throwing for business failures; only a null licence throws.
        /// The caller checks IsSuccess and the error list. attemptsNumber only reaches the
        /// assignment retry, and isUserNew both defers the identity protection updates and is
        /// passed to the audit entry.
        /// </summary>
        private ResultObject AddO365LicenseToUser(O365UserLicense license, int attemptsNumber, bool isUserNew, LicenseAuditScope auditScope)
        {
            ArgumentNullException.ThrowIfNull(license, nameof(license));

            // External offers are sent to the separate path before any task, quota or subscription
            // work starts, so none of the seat bookkeeping below applies to them.
            bool isExternal = new O365Offer(license.OfferId).IsExternal;
            if (isExternal)
                return AddO365ExternalLicenseToUser(license, isUserNew, auditScope);

            var result = new ResultObject { IsSuccess = true };

            // The offer id is stored as a task parameter under OfferIdTaskParameter;
            // GetActiveTasksForProcessLicenses filters on that same parameter, so this task stays
            // visible to those lookups while it runs.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", AddLicenseToUserTask, license.ItemId, new BackgroundTaskParameter(OfferIdTaskParameter, license.OfferId)))
            {
                // Stays null until a seat has actually been bought. Both catch blocks hand it to
                // ReleaseSeatReservation, which does nothing for null, so failures before the
                // purchase never touch the subscription.
                Office365LicensesController.SeatReservation seatReservationForRelease = null;

                try
                {
                    // 1. Get organization and license offer
                    if (!GetOrganization(result, out Organization organization, license.ItemId))
                    {
                        // GetOrganization has already written the failure into result, so it is
                        // returned as is.
                        return result;
                    }

                    string offerId = license.OfferId;
                    O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);
                    // The display name is copied onto the licence here so that log lines, the
                    // stored record and the audit entry all carry it.
                    license.Name = offer.DisplayName;

                    // 2. Get quota information
                    QuotaValueInfo quota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, offerId);

                    // The quota is checked before any remote service call, so an offer with no
                    // ceiling or an exhausted quota fails without contacting the subscription
                    // service.
                    if (!CheckLicenseQuota(offer, quota, result))
                    {
                        return result;
                    }

                    string partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId);

                    MicrosoftOnlineServicesProxy microsoftOnlineService =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organizationOfficeSync,
                                                                                     license.ItemId);

                    // The ten-minute timeout applies to every call made through this proxy below,
                    // including the subscription update and the assignment retries.
                    microsoftOnlineService.Timeout = TimeSpan.FromMinutes(10);

                    // 3. Update subscriptions if necessary
                    _taskManager.Write("Getting subscriptions for license offer Start");
                    MosSubscription[] mosSubscriptions = microsoftOnlineService.GetMosSubscriptions(organizationOfficeSync, offer);
                    // Only subscriptions belonging to this package's partner account are
                    // considered for the renewal check, the repair and the seat increase.
                    List<MosSubscription> partnerSubscriptions = GetPartnerSubscriptions(mosSubscriptions, partnerAccountId);
                    _taskManager.Write("Getting subscriptions for license offer End");

                    // If any partner subscription is renewing, the operation stops before anything
                    // is changed, so there is no seat to release.
                    if (partnerSubscriptions.Exists(s => s.IsRenewing))
                    {
                        result.AddError(RenewingSubscriptionError, null);
                        _taskManager.WriteError(RenewingSubscriptionError);
                        return result;
                    }

                    // Called before FullQuotaSubscription is read on the next line, and it
                    // receives the same settings object.
                    RepairPossibleInconsistentOfFullQuota(microsoftOnlineService,
                                                          organizationOfficeSync.FullQuotaSubscription,
                                                          quota,
                                                          organizationOfficeSync,
                                                          partnerSubscriptions,
                                                          offer,
                                                          license.ItemId,
                                                          partnerAccountId,
                                                          true);

                    // In full-quota mode no seat is bought and no reservation is made. A failure
                    // later in that mode therefore releases nothing.
                    if (!organizationOfficeSync.FullQuotaSubscription)
                    {
                        // Checks run before the purchase, so a licence that would fail for these
                        // reasons never costs a seat.
                        CheckFailCasesWithLicenses(license, organization, partnerSubscriptions, result);

                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        // The increase call returns a skip reason together with a new result
                        // object that replaces the current one.
                        _taskManager.Write($"Subscription Quantity Updating: {offer} + 1");
                        (string skipReason, result) = IncreaseSubscriptionQuantityWithLock(microsoftOnlineService,
                                                                                           quota,
                                                                                           quantityDelta: 1,
                                                                                           partnerAccountId,
                                                                                           organizationOfficeSync,
                                                                                           offer,
                                                                                           license.ItemId);

                        // A non-empty skip reason aborts even when the returned result reports
                        // success. The reason is added as an error so the caller sees why the
                        // licence was not assigned.
                        if (!string.IsNullOrEmpty(skipReason))
                        {
                            result.AddError(skipReason, null);
                            _taskManager.WriteError("Subscription quantity increase failed; skipping license assignment: " + skipReason);
                            return result;
                        }

                        // A failed increase returns before a reservation is created, so no release
                        // is attempted for a seat that was never bought.
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        var newQuantityOrigin = quota.QuotaUsedValue + 1;
                        // The logged quantity is the quota's used value plus one, worked out
                        // locally, not read back from the subscription. For example, a used value
                        // of 4 is logged as 5.
                        _taskManager.Write($"Subscription Quantity Updated to {newQuantityOrigin}: {offer}");
                        // The seat bought above is only valuable if the licence actually lands on the user. Remember
                        // enough of the purchase context to give the seat back if any of the steps below fail; the
                        // reservation is dropped as soon as the licence is assigned.
                        seatReservationForRelease = new Office365LicensesController.SeatReservation(microsoftOnlineService, organizationOfficeSync, offer,
                                                                    partnerAccountId, quota.QuotaAllocatedValue, license.ItemId);
                    }

                    // 4. Get account/subscription information
                    OrganizationUser account = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, license.AccountId);

                    // A null list only produces a warning; assignment goes ahead anyway.
                    var assignedLicensesOrgAfterChange = microsoftOnlineService.GetAllAssignedLicenses(organizationOfficeSync);
                    if (assignedLicensesOrgAfterChange == null)
                        _taskManager.WriteWarning("Licenses not found");

                    _taskManager.Write($"User principal name: {account.UserPrincipalName} AzureObjectId: '{account.AzureObjectId}'");
                    _taskManager.Write(
                        $"OfferName: {offer.DisplayName}\r\n" +
                        $"OfferId: {offer.OfferId}");

                    // Location attributes are written before OnlyAssignLicenseToUser, so they are
                    // already set on the user when the assignment call is made.
                    SetAadUserLocationAttributes(license.ItemId, microsoftOnlineService, account, organizationOfficeSync);

                    // Any exception thrown here, including the business errors built for exhausted
                    // licences and mutually exclusive plans, reaches the catch blocks below while
                    // the reservation is still set.
                    Guid skuId = OnlyAssignLicenseToUser(license,
                        account,
                        microsoftOnlineService,
                        organizationOfficeSync,
                        offer,
                        attemptsNumber);

                    // SkuId must be set before the record is stored, because the stored record is
                    // what later license operations read.
                    license.SkuId = skuId;

                    OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(license.ItemId);
                    // The settings are read again from the organization controller here, instead
                    // of reusing the object returned by the proxy lookup above.
                    InstallTelrivanIfNeeded(license, organizationO365Settings, account.AzureObjectId);

                    // The licence is stored in the database only after the remote assignment
                    // succeeded. A failure from here on still releases the seat, even though the
                    // assignment has already been made.
                    _dataProvider.AddO365UserLicense(license);

                    _taskManager.WriteParameter("license", JsonConvert.SerializeObject(license, Formatting.Indented));

                    // General settings are read again after the assignment, to get the current
                    // principal name and primary email for SetExternalEmail.
                    OrganizationUser account2 = _organizationController.Value.GetUserGeneralSettings(license.ItemId, license.AccountId);

                    _microsoftOnlineServicesController.Value.SetExternalEmail(
                        license.ItemId,
                        license.AccountId,
                        account2.UserPrincipalName,
                        account2.PrimaryEmailAddress);

                    // Do not enable MFA during an onboarding batch: isUserNew defers it until
                    // every new user has been created, so users with an email upload pending are
                    // not blocked by the MFA registration step of that upload.
                    if (!isUserNew)
                    {
                        // All four identity protection updates run only for existing users; the
                        // onboarding path skips them as a group.
                        _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(license.ItemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(license.ItemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(license.ItemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(license.ItemId, account.AccountId);
                    }

                    // When the Exchange Online plan is disabled, the returned result replaces the
                    // current one, so the final outcome reflects that call.
                    result = DisableExchangeOnlineServicePlanIfNeed(license, organizationOfficeSync, organization, result, skuId);

                    // The seat is now in use; nothing left to give back if the user creation continues past here.
                    seatReservationForRelease = null;

                    // Auditing runs after the reservation is cleared, so a failure while auditing
                    // is reported but does not give the seat back.
                    AuditLicenseAssigned(auditScope, license.AccountId, license.Name, license.OfferId, isUserNew);
                }
                catch (BusinessErrorException bex)
                {
                    // Only the first business error's message is copied into the result, although
                    // the full exception is logged.
                    result.AddError(bex.Errors[0].Message, null);
                    _taskManager.WriteError(bex);
                    // Release runs after the original error is recorded. Its own outcome is only
                    // appended as an info message and cannot hide that error.
                    ReleaseSeatReservation(seatReservationForRelease, result);
                }
                catch (Exception ex)
                {
                    // Any other exception is recorded under a fixed error key with the exception
                    // attached, and the same seat release follows.
                    result.AddError(
                        "MICROSOFT_ONLINE_SERVICES_ADD_LICENSE_TO_USER",
                        ex);
                    _taskManager.WriteError(ex);
                    ReleaseSeatReservation(seatReservationForRelease, result);
                }

                // The using block disposes the background task here, whichever path set the
                // result.
                return result;
            }
        }

        /// <summary>
        /// Extracts the Partner Center error code from the structured business error, searching the whole inner exception chain
        /// (the service may wrap the payload error into an outer exception). Simulator/test errors carry their code only inside
        /// the message, in which case null is returned and the message text is used instead.
        /// </summary>
        private static int? GetPartnerCenterErrorCode(Exception exception)
        {
            // Walks from the outer exception inward and returns the first recognised code found at
            // any level. Later codes, and codes in inner exceptions, are ignored once one matches.
            Exception current = exception;
            while (current != null)
            {
                if (current is BusinessErrorException businessError)
                {
                    // A null Errors array is treated as empty, so an exception without errors just
                    // moves the search to its inner exception.
                    foreach (BusinessError businessErrorObject in businessError.Errors ?? Array.Empty<BusinessError>())
                    {
                        // A null entry passes a null code to the mapper, and the loop then moves
                        // on to the next error if nothing is returned.
                        int? code = PartnerCenterErrorCodes.FromBusinessErrorCode(businessErrorObject?.Code);

                        if (code.HasValue)
                        {
                            return code;
                        }
                    }
                }

                // Stops when there is no inner exception left; the method then returns null,
                // meaning no structured code was found.
                current = current.InnerException;
            }

            return null;
        }

        /// <summary>
        /// Decides whether a failed seat reduction is an expected, benign Partner Center outcome that should be skipped with a
        /// warning, instead of failing the operation. Only known subscription state responses are matched (seat-reduction
        /// window passed at renewal, update limit reached, transient not-ready state, etc.); the connectivity and
        /// authentication failures, and unknown failures generally, are treated as real errors to preserve fail-closed
        /// behavior.
        /// </summary>
        private static bool IsExpectedSubscriptionReductionFailure(Exception exception)
        {
            // A structured code decides the outcome on its own. The message-text fallback below
            // applies only when no code was found anywhere in the chain, so an unknown code
            // together with a "not ready" message still counts as a real error.
            int? code = GetPartnerCenterErrorCode(exception);

            if (code == 900257                                                                  // informative: seats can be freed at renewal
                || code == 900311                                                               // informative: no further updates until renewal
                || PartnerCenterErrorCodes.IsRetryable(code))                                   // transient not-ready / processing collisions
            {
                // For example, a chain whose inner business error maps to 900311 is treated as
                // benign here, even though the outer exception's message says nothing about it.
                return true;
            }

            // Test/simulator errors lack a structured code; keep the long-standing benign "Subscription is not ready to be
            // updated" message matching so long as the payload did not expose a different Partner Center code.
            return !code.HasValue && exception.Message.Contains("Subscription is not ready to be updated", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Translates a Partner Center failure into a human-readable explanation for the logs/notification, so operators see
        /// what actually went wrong instead of the raw exception text.
        /// </summary>
        private static string DescribeSubscriptionFailure(Exception exception)
        {
            int? code = GetPartnerCenterErrorCode(exception);

            // Only the four codes listed get an explanation. Any other code, or no code, gives
            // null and falls through to the raw message.
            string explanation = code switch
            {
                900257 => "Partner Center 900257: the seat-reduction window for this subscription has passed; the reduction can only be applied at renewal.",
                900311 => "Partner Center 900311: this subscription has been updated too many times. Contact partner support if you need to make more updates on this subscription.",
                800082 => "Partner Center 800082: the subscription is not ready to be updated; try again later.",
                900278 => "Partner Center 900278: there is a pending operation on this subscription.",
                _ => null
            };

            // For a 900278 failure with message "M", the result is the explanation text followed
            // by " (M)". An unrecognised failure returns just "M".
            return explanation != null ? explanation + " (" + exception.Message + ")" : exception.Message;
        }

        /// <summary>
        /// Implements the compensating action for a license assignment that failed AFTER a seat was bought: the seat is quoted
        /// from Partner Center and billed as soon as the subscription is updated, so a failed assignment otherwise leaves the
        /// client paying for an idle seat until it is manually cleaned up. The same read-modify-write lock used for the
        /// increase is taken again and the quantity is taken back by exactly one. A failure to release is reported (and into
        /// the result message) but never replaces the error that caused the rollback.
        /// </summary>
        private void ReleaseSeatReservation(Office365LicensesController.SeatReservation reservation, ResultObject result)
        {
            // A null reservation means no seat was bought on this attempt, or the licence was
            // already assigned, so there is nothing to undo.
            if (reservation == null)
            {
                return;
            }

            try
            {
                // The lock is keyed by item id and offer id, the same pair used for the increase,
                // so concurrent assignments for the same offer cannot interleave their read and
                // write of the quantity.
                _subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(
                    reservation.ItemId,
                    reservation.Offer.OfferId,
                    () =>
                    {
                        // Subscriptions are read again inside the lock, so the quantity being
                        // reduced is the current one and not the figure seen before the purchase.
                        MosSubscription[] mosSubscriptions = reservation.Mos.GetMosSubscriptions(reservation.Settings, reservation.Offer);
                        List<MosSubscription> partnerSubscriptions = GetPartnerSubscriptions(mosSubscriptions, reservation.PartnerAccountId);

                        // With zero or several partner subscriptions it is unclear which one to
                        // reduce, so nothing is changed and an info message records the skip.
                        if (partnerSubscriptions.Count != 1)
                        {
                            string skipMessage = $"Seat bought for '{reservation.Offer.DisplayName}' was not released: {partnerSubscriptions.Count} partner subscriptions found for this offer.";
                            _taskManager.WriteWarning(skipMessage);
                            // result may be null here; messages are then only written to the task
                            // log.
                            result?.InfoMessages.Add(skipMessage);
                            return;
                        }

                        MosSubscription partnerSubscription = partnerSubscriptions[0];

                        // Compensation is keyed on the quantity bought, not on a freshly computed free-space figure:
                        // a failed assignment returns the tenant to exactly the seat count it had before the purchase.
                        int releasedQuantity = Math.Max(partnerSubscription.QuantityOrigin - 1, 0);
                        // For example, a QuantityOrigin of 5 gives 4 with no state change. A
                        // QuantityOrigin of 1 gives 0, which is sent as quantity 1 with Suspend,
                        // while the message still reports 0.
                        SubscriptionStateAction releasedState = releasedQuantity == 0
                            ? SubscriptionStateAction.Suspend
                            : SubscriptionStateAction.None;

                        // The allocated quota captured when the seat was bought is passed on, not
                        // a value read at release time.
                        SetSubscriptionQuantity(
                            reservation.Mos,
                            reservation.Settings,
                            reservation.ItemId,
                            reservation.Offer,
                            partnerSubscription,
                            releasedQuantity == 0 ? 1 : releasedQuantity,
                            releasedState,
                            reservation.QuotaAllocatedValue);

                        string releaseMessage = $"Licence assignment failed - released the seat bought for " +
                                                $"'{reservation.Offer.DisplayName}'; subscription quantity set to {releasedQuantity}.";
                        _taskManager.Write(releaseMessage);
                        result?.InfoMessages.Add(releaseMessage);
                    });
            }
            catch (Exception releaseException)
            {
                // The catch also covers a failure to take the lock. It never rethrows, so the
                // caller's original error remains the reported cause.
                string releaseMessage = $"Licence assignment failed and the seat bought for " +
                                        $"'{reservation.Offer.DisplayName}' could NOT be released: {releaseException.Message}. " +
                                        "The subscription may be paying for an unassigned seat.";
                _taskManager.WriteError(releaseException, releaseMessage);
                result?.InfoMessages.Add(releaseMessage);
            }
        }

        /// <summary>
        /// Loads the user's general settings with extra data and writes them to the directory user
        /// found by principal name and object id. It then logs the display name and country that
        /// were sent.
        /// </summary>
        private void SetAadUserLocationAttributes(
            int itemId,
            MicrosoftOnlineServicesProxy mos,
            OrganizationUser account,
            OrganizationO365Settings settings)
        {
            OrganizationUser user = _organizationController.Value.GetUserGeneralSettingsWithExtraData(itemId, account.AccountId);
            mos.SetAadUserLocationAttributes(account.UserPrincipalName, account.AzureObjectId, settings, user);
            _taskManager.WriteParameter("DisplayName", user.DisplayName);
            _taskManager.WriteParameter("Country", user.Country);
        }

        /// <summary>
        /// True when at least one add, delete or change licence task for the item has an offer id
        /// parameter matching offerIdRegex.
        /// </summary>
        public bool CheckExistenceActiveTaskForProcessLicenses(int itemId, string offerIdRegex)
        {
            return GetActiveTasksForProcessLicenses(itemId, offerIdRegex).Count != 0;
        }

        /// <summary>
        /// Combines three task kinds in a fixed order (add, delete, change), each filtered by item
        /// id and by the offer id parameter against the same pattern.
        /// </summary>
        public List<BackgroundTask> GetActiveTasksForProcessLicenses(int itemId, string offerIdRegex)
        {
            List<BackgroundTask> addLicenseTasks = _taskController.GetActiveTasks(AddLicenseToUserTask, itemId, OfferIdTaskParameter, offerIdRegex);

            List<BackgroundTask> deleteLicenseTasks =
                _taskController.GetActiveTasks(DeleteUserO365LicenseTask, itemId, OfferIdTaskParameter, offerIdRegex);

            List<BackgroundTask> changeLicenseTasks =
                _taskController.GetActiveTasks(ChangeLicenseOfUserTask, itemId, OfferIdTaskParameter, offerIdRegex);

            return addLicenseTasks.Concat(deleteLicenseTasks).Concat(changeLicenseTasks).ToList();
        }

        /// <summary>
        /// offerIdRegex defaults to null, which is passed unchanged to the scheduled task query.
        /// </summary>
        public bool CheckExistenceActiveScheduleTaskForProcessLicenses(int itemId, string offerIdRegex = null)
        {
            return GetActiveScheduleTasksForProcessLicenses(itemId, offerIdRegex).Count != 0;
        }

        /// <summary>
        /// Scheduled tasks are matched by their ITEM_ID parameter against the item id as text, and
        /// by a serialized data parameter against offerIdRegex. Change and service plan tasks use
        /// ACTIONS_DATA_SERIALIZED, while assignment tasks use LICENSE_SERIALIZED.
        /// </summary>
        public List<BackgroundTask> GetActiveScheduleTasksForProcessLicenses(int itemId, string offerIdRegex)
        {
            List<BackgroundTask> changeLicenseTasks = _taskController.GetActiveScheduleTasks("SCHEDULE_TASK_CHANGE_O365_LICENSES", "ITEM_ID", itemId.ToString(), "ACTIONS_DATA_SERIALIZED", offerIdRegex);

            List<BackgroundTask> assignLicenseTasks = _taskController.GetActiveScheduleTasks("SCHEDULE_TASK_ASSIGN_O365_LICENSE", "ITEM_ID", itemId.ToString(), "LICENSE_SERIALIZED", offerIdRegex);

            List<BackgroundTask> changeServicePlanTasks = _taskController.GetActiveScheduleTasks("SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS", "ITEM_ID", itemId.ToString(), "ACTIONS_DATA_SERIALIZED", offerIdRegex);

            return changeLicenseTasks.Concat(assignLicenseTasks).Concat(changeServicePlanTasks).ToList();
        }

        /// <summary>
        /// Returns the incoming result unchanged unless the plan is disabled, in which case the
        /// disable call's result is returned instead.
        /// </summary>
        private ResultObject DisableExchangeOnlineServicePlanIfNeed(
            O365UserLicense license,
            OrganizationO365Settings settings,
            Organization org,
            ResultObject result,
            Guid skuId)
        {
            // The plan is disabled only when the organization has not opted out and on-premises
            // Exchange mailboxes are enabled for it.
            if (!settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists && _microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
            {
                result = _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(license, skuId);
            }

            return result;
        }

        /// <summary>
        /// Returns false after adding the error and logging it, so callers only need to return the
        /// result. A missing ceiling is checked first and fails for add-ons too.
        /// </summary>
        private bool CheckLicenseQuota(O365Offer licenseOffer, QuotaValueInfo quota, ResultObject result)
        {
            // An offer must carry an explicit seat ceiling: no ceiling means no seat limit.
            if (OfferHasNoSeatCeiling(quota))
            {
                string noCeilingMessage = "'" + licenseOffer.DisplayName + "': no maximum quota is configured for this offer. " +
                                          "Microsoft licences are always finite, so a seat limit must be set on the hosting plan or space add-on before licences can be assigned.";
                result.IsSuccess = false;
                result.AddError("", new Exception(noCeilingMessage));
                _taskManager.WriteError(noCeilingMessage);
                return false;
            }

            // Add-on offers skip the exhaustion check, so an add-on can be assigned when the quota
            // is used up, as long as a ceiling is set.
            if (!licenseOffer.IsAddOn && quota.QuotaExhausted)
            {
                result.IsSuccess = false;
                result.AddError("", new Exception(QUOTA_IS_EXHAUSTED));
                _taskManager.WriteError(QUOTA_IS_EXHAUSTED);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the SKU id reported by the final successful assignment call. Two known message
        /// patterns are turned into business errors, and any other exception propagates unchanged
        /// to the caller.
        /// </summary>
        private Guid OnlyAssignLicenseToUser(
            O365UserLicense license,
            OrganizationUser account,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            O365Offer licenseOffer,
            int attemptsNumber = 1)
        {
            // The random starting value is only returned if the retry helper returns without the
            // assignment ever completing.
            Guid skuId = Guid.NewGuid();
            int attemptsCounter = 0;

            int repeatDeterminativeAttempts = attemptsNumber;

            try
            {
                // The shared retry helper receives the attempt count, a 10 * 1000 interval value
                // and two message fragments; the delegate counts and logs each attempt it runs.
                TalleRex.Base.Common.Utils.RepeatingRunAttempts(repeatDeterminativeAttempts,
                    10 * 1000,
                    [ "does not have any available licenses", "does not correspond to a valid company License" ],
                    () =>
                    {
                        // The pre-increment makes the first logged attempt 1, not 0.
                        _taskManager.Write("AddO365LicenseToUser: Account='" + account.DisplayName + "', '" + license.Name + "', '" +
                                           license.OfferId + "'. Attempt " + ++attemptsCounter);

                        skuId = mos.AssignLicenseToUser(account, settings, licenseOffer);
                    });

                return skuId;
            }
            catch (Exception exception) when (exception.Message.Contains("does not have any available licenses", StringComparison.CurrentCultureIgnoreCase))
            {
                // Matched on message text without regard to case; the raw message is logged before
                // being replaced by a generic business error that asks the user to retry later.
                _taskManager.WriteError(exception, "AddO365LicenseToUser: " + exception.Message);
                throw ProcessDoesNotHaveAvailableLicenseException();
            }
            catch (Exception exception) when (exception.Message.Contains("mutually exclusive", StringComparison.CurrentCultureIgnoreCase))
            {
                // Service plan ids in the message are replaced with plan names before the error is
                // thrown, so the user sees readable plan names.
                _taskManager.WriteError(exception, "AddO365LicenseToUser: " + exception.Message);
                throw ProcessExclusiveServicePlansException(exception);
            }
        }

        /// <summary>
        /// Each id found by GuidRegex is looked up in the service plan table. When a plan exists,
        /// every occurrence of that id, compared without regard to case, becomes the plan name in
        /// quotes. Unknown ids stay in the message as they are.
        /// </summary>
        private BusinessErrorException ProcessExclusiveServicePlansException(Exception exception)
        {
            string msg = exception.Message;
            MatchCollection matches = GuidRegex().Matches(msg);

            using EnterpriseServerContext ctx = _dbContextFactory.Create();
            foreach (string servicePlanId in matches.Select(m => m.Value))
            {
                // One query per matched id; the same id appearing twice in the message is looked
                // up twice, and the second replace finds nothing left to change.
                MicrosoftServicePlanEntity servicePlan = ctx.MicrosoftServicePlan.FirstOrDefault(sp => sp.Id == servicePlanId);
                if (servicePlan != null) msg = msg.Replace(servicePlanId, "'" + servicePlan.Name + "'", StringComparison.InvariantCultureIgnoreCase);
            }

            return new BusinessErrorException([
                new BusinessError
                {
                    // The task name doubles as the error code, which is how AddO365LicenseToUser's
                    // BusinessErrorException catch reports this message.
                    Code = AddLicenseToUserTask,
                    Message = msg
                }
            ]);
        }

        /// <summary>
        /// Builds a fixed message with the same error code as the exclusive plan error; the
        /// original exception text is logged by the caller, not included.
        /// </summary>
        private static BusinessErrorException ProcessDoesNotHaveAvailableLicenseException()
        {
            return new BusinessErrorException([
                new()
                {
                    Code = AddLicenseToUserTask,
                    Message = "Microsoft partner license provisioning taking longer then expected. Please try assigning the license again in a couple of minutes."
                }
            ]);
        }

        /// <summary>
        /// Public entry for external offers with no onboarding deferral and no audit scope, so
        /// identity protection is always applied.
        /// </summary>
        public ResultObject AddO365ExternalLicenseToUser(O365UserLicense license)
        {
            return AddO365ExternalLicenseToUser(license, false, null);
        }

        /// <summary>
        /// Unlike the non-external path, there is no quota check, no subscription change, a single
        /// assignment attempt and no seat release on failure. The identity protection updates run
        /// whatever isUserNew is.
        /// </summary>
        private ResultObject AddO365ExternalLicenseToUser(O365UserLicense license, bool isUserNew, LicenseAuditScope auditScope)
        {
            var result = new ResultObject
            {
                IsSuccess = true
            };

            // This task is started without an item id or offer id parameter, so
            // GetActiveTasksForProcessLicenses does not find it.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_EXTERNAL_LICENSE_TO_USER"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(license.ItemId);

                    // A missing organization fails the result with a NullReferenceException
                    // carrying the not-found message, without any remote call.
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    string offerId = license.OfferId;
                    O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);
                    license.Name = offer.DisplayName;

                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, license.ItemId);

                    OrganizationUser account = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, license.AccountId);

                    _taskManager.Write($"User principal name: {account.UserPrincipalName} AzureObjectId: '{account.AzureObjectId}'");
                    _taskManager.Write(
                        $"OfferName: {offer.DisplayName}\r\n" +
                        $"OfferId: {offer.OfferId}\r\n" +
                        $"OfferUrl: {offer.OfferUrl}");

                    // Location attributes are written before the assignment, in the same order as
                    // the non-external path.
                    OrganizationUser user = _organizationController.Value.GetUserGeneralSettingsWithExtraData(license.ItemId, license.AccountId);
                    mos.SetAadUserLocationAttributes(account.UserPrincipalName, account.AzureObjectId, settings, user);

                    Guid skuId = default;
                    var attemptsCounter = 0;

                    _taskManager.Write(
                        $"AddO365ExternalLicenseToUser: Account='{account.DisplayName}', '{license.Name}', '{license.OfferId}'. Attempt {++attemptsCounter}");

                    // Called once, with no retry and no mapping of message patterns; any failure
                    // goes straight to the catch below.
                    skuId = mos.AssignLicenseToUser(account, settings, offer);

                    license.SkuId = skuId;
                    // Here the audit entry is written right after the record is stored, before the
                    // email and identity protection steps, so a later failure still leaves an
                    // audit entry.
                    _dataProvider.AddO365UserLicense(license);
                    AuditLicenseAssigned(auditScope, license.AccountId, license.Name, license.OfferId, isUserNew);
                    _taskManager.WriteParameter("license", JsonConvert.SerializeObject(license, Formatting.Indented));

                    OrganizationUser account2 = _organizationController.Value.GetUserGeneralSettings(license.ItemId, license.AccountId);

                    _microsoftOnlineServicesController.Value.SetExternalEmail(
                        license.ItemId,
                        license.AccountId,
                        account2.UserPrincipalName,
                        account2.PrimaryEmailAddress);


                    // Runs without checking isUserNew, so new users on this path get the rules
                    // immediately.
                    _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(license.ItemId, account.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(license.ItemId, account.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(license.ItemId, account.AccountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(license.ItemId, account.AccountId);

                    // Same condition as DisableExchangeOnlineServicePlanIfNeed; when it holds, the
                    // disable call's result replaces the successful one.
                    if (!settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists && _microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                        result = _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(license, skuId);
                }
                catch (Exception ex)
                {
                    // Errors are recorded under a key specific to this path, and nothing done
                    // before the failure is undone.
                    result.AddError(
                        "MICROSOFT_ONLINE_SERVICES_ADD_EXTERNAL_LICENSE_TO_USER",
                        ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
    }
}
