/*
 * Runs each subscription change made through the Microsoft Online Services proxy inside the
 * subscription lock, which is keyed by item id and offer id, and records the quantity that change
 * asked for in a pending-quantity table. SetQuantity, CreateSubscription and an in-window cancel
 * submit through the proxy and then upsert that target through RecordSubmitted, while
 * EnableAutoRenew and an out-of-window cancel only submit. GetPendingQuantity reads the target
 * back and discards it once it is older than six hours. ClearPendingQuantity removes it once an
 * observed settled quantity reaches it. Offer ids are normalized the same way the lock key is, so
 * null and empty name the same record.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using O365SubscriptionStateAction = TalleRex.Providers.Base.MicrosoftOnlineServices.SubscriptionStateAction;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Serializes Microsoft Online Services subscription mutations per subscription
    /// (ItemId + OfferId) using ISubscriptionLockService.
    /// 
    /// Each public method owns the full subscription lock: the MOS call and
    /// any local subscription persistence inside it happen while the lock
    /// is held. Waits for Orders API results happen outside these methods.
    /// 
    /// Exchange Online remains the source of truth for the actual seat
    /// quantity; this layer only serializes access to that read-modify-write.
    /// 
    /// Concurrency control:
    /// - ExecuteWithSubscriptionLock: the SQL lock serializes all operations
    ///   on the same itemId+offerId, so a permanent local read lock is not
    ///   needed
    /// - Pending-quantity records (PendingSubscriptionQuantityEntity) track
    ///   submitted-but-not-yet-settled quantity targets, so checks can use
    ///   max(exchangeCapacity, pendingQuantity) without holding the lock
    ///   across the polling wait
    /// </summary>
    public class SubscriptionQuantityService : ISubscriptionQuantityService
    {
        private readonly ISubscriptionLockService _subscriptionLockService;
        private readonly IDbContextFactory _dbContextFactory;

        // A pending record older than this is considered stale and ignored
        private static readonly TimeSpan PendingTtl = TimeSpan.FromHours(6);

        /// <summary>
        /// Both dependencies are stored as given; only the proxy and callback arguments of the
        /// public methods are null-checked.
        /// </summary>
        public SubscriptionQuantityService(
            ISubscriptionLockService subscriptionLockService,
            IDbContextFactory dbContextFactory)
        {
            _subscriptionLockService = subscriptionLockService;
            _dbContextFactory = dbContextFactory;
        }

        public void SetQuantity(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            string subscriptionId,
            int quantity,
            O365SubscriptionStateAction stateAction,
            int maxAllowedValue)
        {
            if (mos == null) throw new ArgumentNullException(nameof(mos));

            // The proxy call and the pending record both run under the lock, so two quantity
            // changes for the same item and offer cannot interleave their submit and record steps.
            _subscriptionLockService.ExecuteWithSubscriptionLock(itemId, offerId, () =>
            {
                mos.UpdateSubscriptionQuantity(
                    settings, subscriptionId, quantity, stateAction, maxAllowedValue);
                // Reached only if the proxy call returns without throwing. RecordSubmitted opens
                // its own context, so its save is committed on its own connection and is not part
                // of the lock's transaction.
                RecordSubmitted(itemId, offerId, quantity);
            });
        }

        public void CancelOrDisableAutoRenew(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            string subscriptionId,
            bool isWithinCancellationWindow)
        {
            if (mos == null) throw new ArgumentNullException(nameof(mos));

            _subscriptionLockService.ExecuteWithSubscriptionLock(itemId, offerId, () =>
            {
                // Cancellation always submits quantity 0 with the Cancel action and -1 as the
                // maximum, whatever the caller's quota.
                mos.UpdateSubscriptionQuantity(
                    settings, subscriptionId, 0, O365SubscriptionStateAction.Cancel, -1);

                // Only an in-window cancel records 0 as the pending target; otherwise any existing
                // pending record is left unchanged.
                if (isWithinCancellationWindow)
                {
                    RecordSubmitted(itemId, offerId, 0);
                }
            });
        }

        public void EnableAutoRenew(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            string subscriptionId)
        {
            if (mos == null) throw new ArgumentNullException(nameof(mos));

            _subscriptionLockService.ExecuteWithSubscriptionLock(itemId, offerId, () =>
            {
                // Auto-renew resumption submits quantity 0 and records nothing, so the pending
                // target stays as it was.
                mos.UpdateSubscriptionQuantity(
                    settings, subscriptionId, 0, O365SubscriptionStateAction.ResumeAutoRenew, -1);
            });
        }

        public void CreateSubscription(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            O365Offer offer,
            int quantity,
            int maxAllowedValue)
        {
            if (mos == null) throw new ArgumentNullException(nameof(mos));

            // Validation runs before the lock is taken, so a rejected order touches neither the
            // database nor the proxy; for example, quantity 0 or -3 is refused here.
            if (quantity <= 0)
            {
                throw new BusinessErrorException(new[]
                {
                    new BusinessError
                    {
                        Code = "CreateOrder",
                        Message = $"Cannot order {quantity} seat(s) for offer '{offerId}': the quantity must be positive."
                    }
                });
            }

            // A negative maxAllowedValue skips the quota check: with max 5 a quantity of 6 is
            // refused, but with max -1 the same 6 goes on to the order.
            if (maxAllowedValue >= 0 && quantity > maxAllowedValue)
            {
                throw new BusinessErrorException(new[]
                {
                    new BusinessError
                    {
                        Code = "CreateOrder",
                        Message = $"Cannot order {quantity} seat(s) for offer '{offerId}': the package quota " +
                                  $"allows {maxAllowedValue}."
                    }
                });
            }

            _subscriptionLockService.ExecuteWithSubscriptionLock(itemId, offerId, () =>
            {
                // The pending target is set to the ordered quantity, replacing any earlier target
                // for this item and offer rather than adding to it.
                mos.CreatMosOrder(settings, offer, quantity);
                // Submission succeeded; record the pending target so checks
                // can account for quantity not yet reflected in Exchange.
                RecordSubmitted(itemId, offerId, quantity);
            });
        }

        /// <summary>
        /// Lets a caller run its own read-modify-write under the same lock. Because the lock
        /// service is reentrant per call chain, the callback can call SetQuantity or another locked
        /// method for the same ids without blocking on itself.
        /// </summary>
        public T ReadModifyWriteWithSubscriptionLock<T>(
            int itemId,
            string offerId,
            Func<T> readModifyWrite)
        {
            if (readModifyWrite == null) throw new ArgumentNullException(nameof(readModifyWrite));

            return _subscriptionLockService.ExecuteWithSubscriptionLock(itemId, offerId, readModifyWrite);
        }

        public void ReadModifyWriteWithSubscriptionLock(
            int itemId,
            string offerId,
            Action readModifyWrite)
        {
            if (readModifyWrite == null) throw new ArgumentNullException(nameof(readModifyWrite));

            _subscriptionLockService.ExecuteWithSubscriptionLock(itemId, offerId, readModifyWrite);
        }

        /// <summary>
        /// Reads outside the lock and returns null both when no record exists and when the record
        /// has expired.
        /// </summary>
        public int? GetPendingQuantity(int itemId, string offerId)
        {
            var normalizedOfferId = SubscriptionLockService.NormalizeOfferId(offerId);

            using (var dbContext = _dbContextFactory.Create())
            {
                var record = dbContext.PendingSubscriptionQuantities
                    .FirstOrDefault(p => p.ItemId == itemId && p.OfferId == normalizedOfferId);

                if (record == null)
                    return null;

                // The comparison is strict: a record updated 7 hours ago is deleted and yields
                // null, while one updated exactly 6 hours ago is still returned.
                if (DateTimeOffset.UtcNow - record.UpdatedUtc > PendingTtl)
                {
                    // Stale record that outlived the TTL; drop it
                    dbContext.PendingSubscriptionQuantities.Remove(record);
                    dbContext.SaveChanges();
                    return null;
                }

                return record.TargetQuantity;
            }
        }

        /// <summary>
        /// Upserts the single target for this item and normalized offer. A later submission
        /// overwrites the target and refreshes UpdatedUtc, which restarts the six-hour window.
        /// </summary>
        private void RecordSubmitted(int itemId, string offerId, int targetQuantity)
        {
            var normalizedOfferId = SubscriptionLockService.NormalizeOfferId(offerId);

            using (var dbContext = _dbContextFactory.Create())
            {
                var record = dbContext.PendingSubscriptionQuantities
                    .FirstOrDefault(p => p.ItemId == itemId && p.OfferId == normalizedOfferId);

                // A missing record is inserted with the current time; an existing one is updated
                // in place, so repeated submissions do not add rows.
                if (record == null)
                {
                    dbContext.PendingSubscriptionQuantities.Add(
                        new PendingSubscriptionQuantityEntity
                        {
                            ItemId = itemId,
                            OfferId = normalizedOfferId,
                            TargetQuantity = targetQuantity,
                            UpdatedUtc = DateTimeOffset.UtcNow
                        });
                }
                else
                {
                    record.TargetQuantity = targetQuantity;
                    record.UpdatedUtc = DateTimeOffset.UtcNow;
                }

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Nothing is returned, and a call with no matching record deletes nothing.
        /// </summary>
        public void ClearPendingQuantity(int itemId, string offerId, int settledQuantity)
        {
            var normalizedOfferId = SubscriptionLockService.NormalizeOfferId(offerId);

            // Clear only records the observed settled quantity satisfies; a
            // newer pending target recorded since stays intact
            using (var dbContext = _dbContextFactory.Create())
            {
                // ExecuteDelete issues a set-based delete in the database without loading
                // entities. With a pending target of 10, a settled quantity of 8 keeps the row and
                // 10 or more deletes it, so a newer higher target survives a lower observation.
                dbContext.PendingSubscriptionQuantities
                    .Where(p => p.ItemId == itemId && p.OfferId == normalizedOfferId &&
                                p.TargetQuantity <= settledQuantity)
                    .ExecuteDelete();
            }
        }
    }
}
