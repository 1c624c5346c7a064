using System;
using System.Linq;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public partial class VeeamSyncService
    {
        /// <summary>
        /// True when the running jobs are the same set (order aside) as the last ones sent, which
        /// SaveRunningJobsToCache keeps. Nothing cached yet counts as different.
        /// </summary>
        private bool AreRunningJobsSameInCache(Guid[] runningJobs)
        {
            if (_cacheRunningJobs == null || runningJobs == null)
                return _cacheRunningJobs == null && runningJobs == null;
            return new System.Collections.Generic.HashSet<Guid>(_cacheRunningJobs).SetEquals(runningJobs);
        }
    }
}
