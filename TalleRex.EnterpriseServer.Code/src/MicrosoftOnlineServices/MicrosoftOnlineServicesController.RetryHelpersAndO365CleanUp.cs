/*
 * Holds the helpers and tasks for Microsoft Online Services tenants: a retry loop bounded by a
 * deadline taken from the running task, and per-organization error handling that logs and collects
 * failures so they can be raised together at the end. It also syncs partner invoices into the
 * database and turns unbilled invoice items into Azure invoice items with a margin. Clean-up runs
 * in two stages: CleanUpO365 winds a tenant down and queues it in CustomersPendingForDelete, and
 * RemoveCustomersPartnerRelationship later works through that queue. Across the helpers,
 * IsTaskStopping separates a stop request from other cancellations, so stops propagate while other
 * errors are collected.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.HostedSolution;
using Polly;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        //retries the organizations that could not be processed - the next attempt waits the retry pause out,
        //and the organizations that have been processed are not processed again - gives up once a next
        //attempt would reach the deadline
        private List<T> RetryUntilDeadline<T>(List<T> items, TimeSpan waitLimit, Func<T, bool> tryOnce, string waitingFor)
        {
            // the deadline follows the task - a waiter has to give way before the task is cut off, but a single
            // task doesn't get to wait the organization's whole grace period away
            var task = _taskManager.TopTask;

            // The deadline is built from the current time, the wait limit, and the top task's
            // start and maximum execution time, less AzurePlanTaskReserve. With no top task, a
            // null start and a zero maximum time are passed in.
            var deadline = AzurePlanSuspensionRules.GetDeadline(
                DateTime.Now, waitLimit, task?.StartDate, task?.MaximumExecutionTime ?? 0, AzurePlanTaskReserve);

            // Only the first pass covers every item; each later pass covers just the items that
            // failed the pass before it.
            var itemsLeft = items;
            // The attempt counter is only used in the log, and it numbers the pass that has just
            // failed.
            var attempt = 1;

            while (true)
            {
                // A fresh list is built each pass, so an item that succeeds once drops out and is
                // not tried again.
                var failed = new List<T>();

                foreach (var item in itemsLeft)
                {
                    if (!tryOnce(item)) failed.Add(item);
                }

                itemsLeft = failed;

                // The loop never sleeps past the deadline. For example, with a deadline of 10:30
                // and a 5 minute pause, a pass ending at 10:26 gives 10:31 > 10:30, so the loop
                // stops and returns what is left. Every item gets at least one try, however close
                // the deadline is.
                if (itemsLeft.Count == 0 || DateTime.Now + AzurePlanRetryPause > deadline) break;

                _taskManager.Write(
                    $"{waitingFor} - {itemsLeft.Count} organization(s) left, " +
                    $"trying again in {AzurePlanRetryPause.TotalMinutes:0} minute(s), attempt {attempt}");

                // Thread.Sleep blocks the task thread for the whole pause, and the interruption
                // point right after it lets a stop requested during the pause end the task before
                // another pass starts.
                Thread.Sleep(AzurePlanRetryPause);
                _taskManager.InterruptionPoint();

                attempt++;
            }

            // An empty list means every item succeeded. Otherwise the items still failing are
            // returned and the caller decides what to do with them.
            return itemsLeft;
        }

        // a failed save is logged and collected as a failure, not raised
        private void RecordOrFail(int itemId, List<Exception> failures, string consequence, Action save)
        {
            try
            {
                // WriteError returns the exception it logs, and that return value is what goes
                // into the failure list. A stop request is not caught by the filter, so it leaves
                // the method.
                save();
            }
            catch (Exception exception) when (!IsTaskStopping(exception))
            {
                failures.Add(_taskManager.WriteError(exception, $"Organization {itemId}: {consequence}"));
            }
        }

        // a change of the tenant's Azure Plan settings, saved with the organization's Microsoft 365 settings
        private void UpdateAzureSettings(int itemId, Action<OrganizationAzureSettings> change)
        {
            // With no Microsoft 365 settings row there is nowhere to store the Azure state, so
            // this throws instead of creating one.
            var o365Settings = _organizationController.Value.GetOrganizationO365SettingsWithoutCache(itemId)
                ?? throw new InvalidOperationException($"Organization {itemId} has no Microsoft 365 settings to record the Azure plan state in.");

            // The ??= attaches a new Azure settings object to o365Settings on first use, so the
            // change below is saved by the update call.
            var settings = o365Settings.OrganizationAzureSettings ??= new OrganizationAzureSettings();

            change(settings);

            // The whole Microsoft 365 settings object is written back, with the Azure change
            // inside it.
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
        }

        // shared per-organization handling - logs failures of a list of organizations and carries on
        // with the next one, while a request to stop the task is handled by the caller
        private void RunForOrganization(int itemId, string what, List<Exception> failures, Action action)
        {
            try
            {
                // Unlike RecordOrFail, failures pass through AddFailure, so a missing reseller
                // relationship is logged as a skip and not collected.
                action();
            }
            catch (Exception exception) when (!IsTaskStopping(exception))
            {
                AddFailure(failures, exception, $"Organization {itemId}: {what}", "the other organizations still run");
            }
        }

        /// <summary>
        /// Adds to the failure list only those errors that ThrowIfAnyFailed should raise, and logs
        /// every error either way.
        /// </summary>
        private void AddFailure(List<Exception> failures, Exception ex, string what, string? consequence = null)
        {
            // no reseller relationship with this partner - the customer is not ours to manage, a known skip,
            // not a failure the task should be red over
            if (ContainsMessage(ex, ThereExistsNoResellerRelationship))
            {
                // This is logged but not added to failures, so on its own it never makes
                // ThrowIfAnyFailed throw.
                _taskManager.WriteError(ex, $"{what} skipped: the partner has no reseller relationship with this tenant");
                return;
            }

            // the exception is logged here and collected with the other failures
            failures.Add(_taskManager.WriteError(ex, consequence == null ? $"{what} failed" : $"{what} failed; {consequence}"));
        }

        private bool IsTaskStopping(Exception ex)
        {
            // Any exception other than a cancellation is an ordinary failure, so the catch filters
            // in the callers handle it.
            if (ex is not OperationCanceledException) return false;

            // a request to stop cancels the wait - the interruption point confirms it and throws,
            // so the two are told apart before any handling
            try
            {
                _taskManager.InterruptionPoint();
                // The interruption point returned without throwing, so the cancellation came from
                // somewhere else. It is treated as an ordinary failure and collected instead of
                // ending the task.
                return false;
            }
            catch (OperationCanceledException)
            {
                // The interruption point threw, which means the task really is stopping. The
                // caller's filter then lets the original exception propagate.
                return true;
            }
        }

        /// <summary>
        /// Raises the collected failures after a whole list has been processed: with none it
        /// returns, with one it rethrows that one, and with several it throws an
        /// AggregateException.
        /// </summary>
        private static void ThrowIfAnyFailed(List<Exception> failures, string doing)
        {
            // the original exception rethrown unwrapped, so the task log names it rather than the wrapper
            if (failures.Count == 1 && failures[0] is not OperationCanceledException)
            {
                // ExceptionDispatchInfo keeps the original stack trace. A single
                // OperationCanceledException is not rethrown bare; it goes into the aggregate
                // below, so the caller does not read it as a stop request.
                ExceptionDispatchInfo.Capture(failures[0]).Throw();
            }

            if (failures.Count > 0)
            {
                // For example, three failures while "suspending" give the message "3 failure(s)
                // while suspending", with all three as inner exceptions.
                throw new AggregateException($"{failures.Count} failure(s) while {doing}", failures);
            }
        }

        /// <summary>
        /// The subscription Id is written in "D" form, hyphenated with no braces, and compared with
        /// EqualsCI against azurePlanId. The result is null when no subscription matches.
        /// </summary>
        private static MosSubscription? FindAzurePlan(MosSubscription[] subscriptions, string azurePlanId) =>
            Array.Find(subscriptions, subscription =>
                subscription.Id.ToString("D", CultureInfo.InvariantCulture).EqualsCI(azurePlanId));

        /// <summary>
        /// Each invoice gets its own transaction. A new invoice is inserted along with its items,
        /// an existing invoice has only PaidAmount updated, and an unchanged invoice is skipped
        /// without committing. A failure affects only its own invoice.
        /// </summary>
        public void PartnerInvoicesItemsReconSync(int daysBefore)
        {
            var msolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();

            var mos = GetMicrosoftOnlineServices(msolServiceId);

            // The id is logged before the null check, so a failed lookup still shows in the log
            // which service id was tried.
            _taskManager.Write($"mos.Id={msolServiceId}");

            if (mos is null)
            {
                throw new InvalidOperationException(
                    "Microsoft Online Service not found.");
            }

            var invoices = mos.GetPartnerInvoices(daysBefore);

            using var db = _dbContextFactory.Create();

            var failed = 0;

            foreach (var invoice in invoices)
            {
                // A stop request is checked before each invoice, and invoices already committed
                // stay saved.
                _taskManager.InterruptionPoint();

                using var tran = db.Database.BeginTransaction();

                try
                {
                    var entity = invoice.ToPartnerInvoicesEntity();

                    // The lookup goes by the Id of the mapped entity, which decides between insert
                    // and update.
                    var invoiceExist = db.PartnerInvoices.FirstOrDefault(p => p.Id == entity.Id);

                    if (invoiceExist == null)
                    {
                        db.PartnerInvoices.Add(entity);

                        // Items are added only with a new invoice. Items of an invoice that is
                        // already stored are never added again or changed.
                        var itemEntities = invoice.Items.ToArray()
                            .Select(pi => pi.ToPartnerInvoiceItemsEntity())
                            .ToArray();

                        db.PartnerInvoiceItems.AddRange(itemEntities);

                        db.SaveChanges();

                        tran.Commit();

                        var message = "InvoiceId " + invoice.Id + " was add";

                        _taskManager.Write(message);
                    }
                    else if (entity.PaidAmount != invoiceExist.PaidAmount)
                    {
                        invoiceExist.PaidAmount = entity.PaidAmount;

                        db.SaveChanges();

                        tran.Commit();

                        var message = $"InvoiceId {invoice.Id} payment amount was updated to {entity.PaidAmount}";

                        _taskManager.Write(message);
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    // Clearing the tracker drops the entities added in the failed attempt. Without
                    // it, the next invoice's SaveChanges would try to save them again.
                    db.ChangeTracker.Clear();
                    failed++;
                    _taskManager.WriteError(ex, "Error saving invoice " + invoice.Id + " to DB: " + ex.Message);
                }
            }

            // Every invoice is tried first, and then the task fails as a whole if any single
            // invoice could not be saved.
            if (failed > 0)
            {
                throw new InvalidOperationException(
                    $"{failed} of {invoices.Length} partner invoice(s) could not be saved; the rest were " +
                    "processed. See the errors above - each names the invoice it failed on.");
            }
        }

        /// <summary>
        /// Maps unbilled partner invoice items to Azure invoice items and raises each cost by
        /// marginPercent.
        /// </summary>
        public AzureEcInvoiceItem[] GetAzureEcInvoiceItemsFromPartnerInvoiceItems(
            PartnerInvoiceItemsEntity[] newInvoiceItems, int marginPercent)
        {
            var result = new List<AzureEcInvoiceItem>();

            foreach (var partnerInvoiceItemsEntity in newInvoiceItems)
            {
                var entity = partnerInvoiceItemsEntity.ToAzureEcInvoiceItem();

                // Both charge dates must be set, because .Value on a null date throws. The offsets
                // are converted to UTC.
                entity.StartDateTime = partnerInvoiceItemsEntity.ChargeStartDate!.Value.UtcDateTime;
                entity.EndDateTime = partnerInvoiceItemsEntity.ChargeEndDate!.Value.UtcDateTime;

                // For example, a cost of 100.00 with a margin of 15 gives 100.00 * 115 / 100 =
                // 115.00. Math.Round rounds to two places and sends midpoints to the even digit. A
                // negative margin lowers the cost.
                entity.CostRounded =
                    Math.Round(entity.CostRounded * (100 + marginPercent) / 100, 2);

                result.Add(entity);
            }

            return result.ToArray();
        }

        public static PartnerInvoiceItemsEntity[] GetNewPartnerInvoiceItems(EnterpriseServerContext db,
            string tenantId, string azurePlanId)
        {
            // Picks this tenant's items that are not yet linked to an Azure invoice and whose
            // invoice's billing period starts on or after a fixed cutoff. They come back oldest
            // invoice date first and untracked, so db does not see changes made to them.
            var entities = db.PartnerInvoiceItems
                .Include(i => i.InvoiceNumberNavigation)
                .Where(p => p.AzureEcInvoiceId == null)
                .Where(p => p.CustomerId == tenantId)
                .Where(p => p.InvoiceNumberNavigation.BillingPeriodStartDate >= new DateTimeOffset(2025, 05, 01, 0, 0, 0, TimeSpan.Zero))
                // Only Azure-type items (not Reservation, SpotVm, etc.) whose subscription is not the specified azure plan.
                // MarketplaceSaas items are also eligible.
                // Reservation and SpotVm items are excluded from both branches (neither Azure nor MarketplaceSaas).
                .Where(p => p.ProductCategory == "Azure" && p.SubscriptionId != azurePlanId ||
                            p.ProductCategory == "MarketplaceSaas")
                .OrderBy(p => p.InvoiceNumberNavigation.InvoiceDate)
                .AsNoTracking()
                .ToArray();

            return entities;
        }

        #region Clean Up
        /// <summary>
        ///     Clean-up and update tenant information
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="leaveUsersInO365">if false remove users from Office 365</param>
        /// <param name="removePartnerRelationship"> remove partner relationship</param>
        public ResultObject CleanUpO365(int itemId, bool leaveUsersInO365, bool removePartnerRelationship)
        {
            // The order is: queue the tenant for relationship removal, stop syncing each user,
            // deactivate all subscriptions, remove every domain, delete the tenant application,
            // then queue again. A missing organization returns a failed result without throwing.
            var result = new ResultObject
            {
                IsSuccess = true
            };

            // The using scope ends the task on every exit, including the early return and a
            // rethrow.
            using (_taskManager.StartTask(MicrosoftOnlineServicesController.MicrosoftOnlineServices, "CLEAN_UP"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);

                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    if (removePartnerRelationship)
                    {
                        // This saves a pending-delete row only when none exists for the tenant, so
                        // the second call below adds nothing once this one has saved.
                        RemovePartnerRelationship(org.Name, org.PackageId, orgSettings);
                    }

                    var orgUsers = _organizationController.Value.GetOrganizationO365Users(itemId);

                    foreach (var orgUser in orgUsers)
                    {
                        // leaveUsersInO365 is passed through for each user, so the caller decides
                        // whether users stay in the tenant after sync is turned off.
                        _office365SyncController.Value.SetUserSynchronizationWithO365(itemId, orgUser.AccountId, false, leaveUsersInO365, false, true, false);
                    }

                    _office365SyncController.Value.DeactivateAllSubscriptions(itemId);

                    var domanList = _organizationController.Value.GetOrganizationO365Domains(itemId);

                    foreach (var domainName in domanList)
                    {
                        RemoveO365Domain(itemId, domainName.DomainId);
                    }

                    DeleteTenantApplication(itemId, orgSettings);

                    if (removePartnerRelationship)
                    {
                        RemovePartnerRelationship(org.Name, org.PackageId, orgSettings);
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", ex);
                    // The error is recorded in result, but the exception is then rethrown, so a
                    // failed clean-up reaches the caller as an exception and not as the returned
                    // result.
                    throw _taskManager.WriteError(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Queues the tenant only when the package has a Microsoft Online Services service and the
        /// settings hold a tenant id. Otherwise nothing happens and nothing is reported.
        /// </summary>
        private void RemovePartnerRelationship(string orgName, int packageId, OrganizationO365Settings? settings)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId,
                ResourceGroups.MicrosoftOnlineServices);

            if (serviceId > 0 && settings != null)
            {
                if (settings.TenantId.HasValue)
                {
                    var tenantId = settings.TenantId.Value;
                    SaveCustomerPendingForDeleteIfNotSaved(orgName, tenantId);
                }
            }
        }

        /// <summary>
        /// At most one row per tenant is written, so repeat calls keep the first StartDeleteTime,
        /// which later messages show as the deletion time.
        /// </summary>
        private void SaveCustomerPendingForDeleteIfNotSaved(string orgName, Guid tenantId)
        {
            using var db = _dbContextFactory.Create();

            if (!db.CustomersPendingForDelete.Any(c => c.TenantId == tenantId))
            {
                var customersPendingForDelete = new CustomersPendingForDeleteEntity()
                {
                    TenantId = tenantId,
                    StartDeleteTime = DateTime.Now, Name = orgName
                };

                db.CustomersPendingForDelete.Add(customersPendingForDelete);

                db.SaveChanges();
            }
        }
        #endregion

        /// <summary>
        /// Works through the pending-delete queue and takes each tenant down a ladder of checks. It
        /// removes the row if the customer is gone, and skips the tenant if it still has
        /// NewCommerce subscriptions or Azure plans with entitlements. Otherwise it terminates GDAP
        /// relationships, or cancels pending orders and deletes the relationship. A skipped tenant
        /// keeps its row and is tried again on a later run.
        /// </summary>
        public ResultObject RemoveCustomersPartnerRelationship()
        {
            var msolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();

            var result = new ResultObject
            {
                IsSuccess = true
            };

            // With no default service configured, the method reports success without doing
            // anything.
            if (msolServiceId <= 0)
            {
                return result;
            }

            using var db = _dbContextFactory.Create();

            var customersPendingForDelete = db.CustomersPendingForDelete.ToArray();

            if (customersPendingForDelete.Length == 0)
            {
                return result;
            }

            var mos = GetMicrosoftOnlineServices(msolServiceId);

            foreach (var pendingForDelete in customersPendingForDelete)
            {
                var tenant = $"{pendingForDelete.Name}/{pendingForDelete.TenantId}";
                var message = $"Tenant '{tenant}' processing";

                _taskManager.Write(message);

                try
                {
                    // A customer that no longer exists in Partner Center has nothing left to
                    // remove, so only its queue row is deleted.
                    if (!mos.CustomerExist(pendingForDelete.TenantId).Value)
                    {
                        DeleteCustomerFromDb(pendingForDelete, result, db, tenant);
                        continue;
                    }

                    // A settings object holding just the tenant id is enough to list that tenant's
                    // subscriptions.
                    var subscriptions = mos
                        .GetMosSubscriptionsSimplify(new OrganizationO365Settings {TenantId = pendingForDelete.TenantId}, false)
                        .ToList();

                    _taskManager.Write($"Tenant '{tenant}' has {subscriptions.Count} subscriptions. " +
                                      $"Offers: {string.Join("; ", subscriptions.Select(s => s.OfferId))}" +
                                      $"State: {string.Join("; ", subscriptions.Select(s => s.State))}");

                    // Any NewCommerce subscription holds the whole tenant back, and this is
                    // reported as info, not as an error.
                    if (subscriptions.Exists(s => O365Offer.OfferIdIsNewCommerce(s.OfferId)))
                    {
                        message = $"Tenant '{tenant}' " +
                                  $"deleted '{pendingForDelete.StartDeleteTime:G}' " +
                                  $"still has NewCommerce subscriptions";

                        result.InfoMessages.Add(message);
                        _taskManager.Write(message);
                        continue;
                    }

                    // Only Azure offers in the Warning state are looked at for suspension. Azure
                    // plans in any other state do not block the tenant here.
                    var azureOffers = subscriptions
                        .Where(s => O365Offer.IsAzureOffer(s.OfferId) && s.State == MosSubscriptionState.Warning)
                        .ToList();

                    var tenantIdGuid = pendingForDelete.TenantId.ToString("D", CultureInfo.InvariantCulture);

                    var azureOffersHasFreshEntitlements = false;

                    foreach (var azureOffer in azureOffers)
                    {
                        var azurePlanId = azureOffer.Id.ToString("D", CultureInfo.InvariantCulture);

                        try
                        {
                            // A null answer is treated as no entitlements, so the plan gets
                            // suspended.
                            var subs = mos.GetAzurePlanSubscriptionsFullInfo(tenantIdGuid, azurePlanId)
                                       ?? [];

                            // Every entitlement except a Deleted or Expired one counts as in use,
                            // so a Suspended entitlement still blocks the plan.
                            var freshEntitlements = subs
                                .Where(s =>
                                    s.Status != SubscriptionStatus.Deleted &&
                                    s.Status != SubscriptionStatus.Expired)
                                .ToArray();

                            if (freshEntitlements.Length > 0)
                            {
                                azureOffersHasFreshEntitlements = true;

                                _taskManager.Write($"Tenant '{tenant}' Azure Plan '{azurePlanId}' " +
                                                  $"has {freshEntitlements.Length} entitlements in use, skipping: " +
                                                  FormatEntitlements(freshEntitlements));
                            }
                            else
                            {
                                if (subs.Length > 0)
                                {
                                    _taskManager.Write($"Tenant '{tenant}' Azure Plan '{azurePlanId}' " +
                                                      $"ignoring {subs.Length} inactive/deleted entitlements: " +
                                                      FormatEntitlements(subs));
                                }

                                _taskManager.Write($"Tenant '{tenant}' Azure Plan '{azurePlanId}' " +
                                                  $"has no entitlements in use, suspending");

                                mos.SuspendSubscription(pendingForDelete.TenantId, azurePlanId);

                                message = $"Tenant '{tenant}' Azure Plan '{azurePlanId}' suspended successfully";
                                _taskManager.Write(message);
                                result.InfoMessages.Add(message);
                            }
                        }
                        catch (Exception exception)
                        {
                            message = $"Tenant '{tenant}' Azure Plan '{azurePlanId}' " +
                                      $"suspend error: {exception.Message}";

                            _taskManager.WriteError(exception, message);
                            result.InfoMessages.Add(message);
                            result.AddError("", exception);
                            // A failed check or suspension counts the same as entitlements in use,
                            // so the tenant is not taken further on this run.
                            azureOffersHasFreshEntitlements = true;
                        }
                    }

                    // Plans already suspended earlier in this loop stay suspended even though the
                    // tenant is skipped.
                    if (azureOffersHasFreshEntitlements)
                    {
                        message = $"Tenant '{tenant}' " +
                                  $"deleted '{pendingForDelete.StartDeleteTime:G}' " +
                                  $"still has Azure Plans with entitlements";

                        result.InfoMessages.Add(message);
                        _taskManager.Write(message);
                        continue;
                    }

                    // Terminated and Terminating relationships are left out, so a tenant whose
                    // relationships are all terminating goes on to deletion.
                    var gdapRelationships = GetDelegatedAdminRelationshipsForOrg(
                        pendingForDelete.TenantId.ToString("D", CultureInfo.InvariantCulture), false, false, false, mos)
                                            .Where(r => r.StatusType is not DelegatedAdminRelationshipStatus.Terminated
                                                                     and not DelegatedAdminRelationshipStatus.Terminating)
                                            .ToArray();

                    // Live relationships are terminated first and the tenant is skipped, so
                    // deletion waits for a later run after termination.
                    if (gdapRelationships.Length != 0)
                    {
                        TerminateGdapAdminRelationships(gdapRelationships, tenant, result);
                        continue;
                    }

                    // Pending orders are cancelled before the relationship is deleted, and the
                    // queue row and db are passed along with the tenant.
                    CancelPendingOrders(mos, pendingForDelete.TenantId, result, tenant);

                    DeletePartnerCustomerRelationshipsGeneral(mos, pendingForDelete, result, db, tenant);
                }
                catch (Exception exception)
                {
                    // A missing reseller relationship means there is nothing left to remove, so
                    // the row is dropped and the message is reported as info, not as an error.
                    if (exception.Message.Contains(ThereExistsNoResellerRelationship, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _taskManager.Write(exception.Message);
                        result.InfoMessages.Add(exception.Message);
                        DeleteCustomerFromDb(pendingForDelete, result, db, tenant);
                        continue;
                    }

                    message =
                        $"Partner Customer Relationship deleting error " +
                        $"for Tenant '{tenant}' eType:'{exception.GetType()}' {exception.Message}";

                    _taskManager.WriteError(exception, message);
                    result.InfoMessages.Add(message);
                    result.AddError("", exception);

                    // the customer may already be gone from Partner Center; then its row is removed
                    RemoveFromDbIfCustomerGone(mos, pendingForDelete, result, db, tenant);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs after a failed removal, and deletes the queue row only when Partner Center says the
        /// customer no longer exists.
        /// </summary>
        private void RemoveFromDbIfCustomerGone(MicrosoftOnlineServicesProxy mos,
            CustomersPendingForDeleteEntity customerPendingForDelete, ResultObject result,
            Data.Entity.EnterpriseServerContext db, string tenant)
        {
            try
            {
                if (!mos.CustomerExist(customerPendingForDelete.TenantId).Value)
                {
                    _taskManager.Write("Tenant '" + tenant +
                                      "' no longer exists in Partner Center despite the error, the relationship was removed");

                    DeleteCustomerFromDb(customerPendingForDelete, result, db, tenant);
                }
            }
            catch (Exception exception)
            {
                // A failed re-check is only logged. It is not added to result, and the row stays
                // for the next run.
                _taskManager.WriteError(exception, "Tenant '" + tenant + "' re-check of Partner Center customer failed");
            }
        }
    }
}
