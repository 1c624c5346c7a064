using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Serializes work on a single (organization, O365 offer) pair.
    /// </summary>
    public interface ISubscriptionLockService
    {
        /// <summary>
        /// Runs <paramref name="action"/> while holding the per-(org,offer) lock.
        /// </summary>
        T ExecuteWithSubscriptionLock<T>(int itemId, string offerId, Func<T> action);

        /// <summary>
        /// Overload for actions that return no value; it holds the same lock.
        /// </summary>
        void ExecuteWithSubscriptionLock(int itemId, string offerId, Action action);
    }
}
