/*
 * Runs Active Directory operations against a list of domain controllers, moving on to the next
 * controller when a call throws. The constructor builds one ActiveDirectoryUtils per controller,
 * with the primary first. Both Execute overloads walk that array in order and return on the first
 * success.
 */
using System;
using System.Linq;

namespace TalleRex.Providers.HostedSolution
{
    public class ADController
    {
        public ADController(RemoteServerSettings serverSettings)
        {
            // Splits the comma list and drops empty entries, then moves entries exactly equal to
            // the primary to the front. OrderBy is stable, so "dc2,dc1," with primary "dc1" gives
            // ["dc1", "dc2"]. Entries are not trimmed before the comparison.
            string[] allDomainControllers = serverSettings.ADDomainControllers
                ?.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .OrderBy(o => o == serverSettings.ADPrimaryDomainController ? 0 : 1)
                .ToArray();

            // A null or all-empty list falls back to the primary controller alone.
            if (allDomainControllers == null || !allDomainControllers.Any())
            {
                allDomainControllers = new string[] { serverSettings.ADPrimaryDomainController };
            }

            AdManagers = allDomainControllers
                .Select(dc => new ActiveDirectoryUtils(serverSettings, dc))
                .ToArray();
        }

        public ActiveDirectoryUtils[] AdManagers { get; set; }

        public T Execute<T>(Func<ActiveDirectoryUtils, T> act)
        {
            Exception exception = null;
            foreach (var adManager in AdManagers)
            {
                try
                {
                    return act(adManager);
                }
                catch (Exception ex)
                {
                    // Only the first failure is kept, and it is rethrown once every manager has
                    // failed.
                    if (exception == null)
                    {
                        exception = ex;
                    }
                }
            }

            if (exception != null)
            {
                throw exception;
            }

            throw new Exception("There are no AdManagers");
        }

        public void Execute(Action<ActiveDirectoryUtils> act)
        {
            Execute<object>(adManager =>
            {
                act(adManager);
                return null;
            });
        }
    }
}
