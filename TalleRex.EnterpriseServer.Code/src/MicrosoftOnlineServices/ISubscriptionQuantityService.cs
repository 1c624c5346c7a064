/*
 * Declares subscription operations for one organization item and offer id, and each of them takes
 * the caller's MicrosoftOnlineServicesProxy and OrganizationO365Settings. Alongside set-quantity,
 * cancel, auto-renew and create calls, it offers a lock wrapper for read-modify-write work. It
 * also exposes a pending quantity that can be read and cleared.
 */
using System;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Wraps low-level MOS subscription operations.
    /// </summary>
    public interface ISubscriptionQuantityService
    {
        /// <summary>
        /// Besides the target quantity, takes a SubscriptionStateAction and a separate
        /// maxAllowedValue.
        /// </summary>
        void SetQuantity(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            string subscriptionId,
            int quantity,
            SubscriptionStateAction stateAction,
            int maxAllowedValue);

        /// <summary>
        /// Apart from the identifiers, the only input is the isWithinCancellationWindow flag.
        /// </summary>
        void CancelOrDisableAutoRenew(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            string subscriptionId,
            bool isWithinCancellationWindow);

        void EnableAutoRenew(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            string subscriptionId);

        /// <summary>
        /// Takes both the offer id string and the O365Offer object, plus the initial quantity and
        /// maxAllowedValue.
        /// </summary>
        void CreateSubscription(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            string offerId,
            O365Offer offer,
            int quantity,
            int maxAllowedValue);

        /// <summary>
        /// Holds the per-(itemId, offerId) subscription lock around read-modify-write operations.
        /// </summary>
        T ReadModifyWriteWithSubscriptionLock<T>(
            int itemId,
            string offerId,
            Func<T> readModifyWrite);

        /// <summary>
        /// Action overload of the generic form above, for callers that need no return value.
        /// </summary>
        void ReadModifyWriteWithSubscriptionLock(
            int itemId,
            string offerId,
            Action readModifyWrite);

        /// <summary>
        /// The quantity submitted for the subscription that is still awaiting confirmation, if any.
        /// </summary>
        int? GetPendingQuantity(int itemId, string offerId);
        /// <summary>
        /// Takes the quantity that settled, so a caller reads the pending value with
        /// GetPendingQuantity and later clears it with the value it ended on.
        /// </summary>
        void ClearPendingQuantity(int itemId, string offerId, int settledQuantity);
    }
}
