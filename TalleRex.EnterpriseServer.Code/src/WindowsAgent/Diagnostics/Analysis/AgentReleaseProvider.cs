/*
 * Finds the newest agent version by reading the release feed through EsUpgradeHelper, keeping a
 * success for an hour and a failure for five minutes in static fields shared by every instance.
 * GetCurrentRelease checks both remembered answers under Gate, reads the feed outside the lock,
 * then stores the result under Gate again.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.System.Helpers;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// The real release lookup: asks the release feed, the same feed the upgrade flow uses,
    /// remembering the answer so a batch of hosts reads the feed once.
    /// </summary>
    public sealed class AgentReleaseProvider : IAgentReleaseProvider
    {
        private static readonly TimeSpan CacheFor = TimeSpan.FromHours(1);
        private static readonly TimeSpan RememberFailureFor = TimeSpan.FromMinutes(5);
        private static readonly object Gate = new object();
        private static string _cachedVersion;
        private static DateTime _cachedAtUtc;
        private static string _lastFailure;
        private static DateTime _failedAtUtc;

        /// <summary>
        /// Passed unresolved to the helper and never read here.
        /// </summary>
        private readonly Defer<ISystemController> _systemController;

        /// <summary>
        /// Wires up the release lookup.
        /// </summary>
        public AgentReleaseProvider(Defer<ISystemController> systemController)
        {
            _systemController = systemController;
        }

        /// <inheritdoc />
        public AgentReleaseLookup GetCurrentRelease()
        {
            lock (Gate)
            {
                // A fresh version wins over a remembered failure, so one cached 30 minutes ago is
                // returned with no feed read.
                if (_cachedVersion != null && DateTime.UtcNow - _cachedAtUtc < CacheFor)
                    return AgentReleaseLookup.Found(_cachedVersion);

                // A failure recorded 2 minutes ago returns Unavailable with no feed call, so a
                // batch does not hit a failing feed again.
                if (_lastFailure != null && DateTime.UtcNow - _failedAtUtc < RememberFailureFor)
                    return AgentReleaseLookup.Unavailable(_lastFailure);
            }

            try
            {
                string version = EsUpgradeHelper.GetLatestAgentVersionNumber(_systemController);

                // A blank reply counts as a failure and is remembered like an exception.
                if (string.IsNullOrWhiteSpace(version))
                    return RememberFailure("the release feed returned no version");

                lock (Gate)
                {
                    // Trimmed before caching, so " 1.2 " is stored and returned as "1.2".
                    _cachedVersion = version.Trim();
                    _cachedAtUtc = DateTime.UtcNow;
                    return AgentReleaseLookup.Found(_cachedVersion);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes remembered failure text carrying its message and is not
                // rethrown.
                return RememberFailure("the release feed could not be read: " + ex.Message);
            }
        }

        private static AgentReleaseLookup RememberFailure(string failure)
        {
            lock (Gate)
            {
                _lastFailure = failure;
                _failedAtUtc = DateTime.UtcNow;
            }

            return AgentReleaseLookup.Unavailable(failure);
        }
    }
}
