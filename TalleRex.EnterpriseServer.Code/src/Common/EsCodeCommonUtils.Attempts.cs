using System;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.Common;

public static partial class EsCodeCommonUtils
{
    /// <summary>
    /// Calls action with the attempt number (1, 2, ...) until it returns true or maxAttempts calls
    /// were made, pausing delayBetweenAttemptsInMs between calls; the action reports its own failures
    /// (MicrosoftOnlineServicesController.TenantApplicationPermissions, as the older layer's Utils.RunActionWithAttempts).
    /// </summary>
    public static bool RunActionWithAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Func<int, bool> action)
    {
        for (var attemptNumber = 1; attemptNumber <= maxAttempts; attemptNumber++)
        {
            if (action(attemptNumber))
            {
                return true;
            }

            if (attemptNumber < maxAttempts)
            {
                Thread.Sleep(delayBetweenAttemptsInMs);
            }
        }

        return false;
    }
}
