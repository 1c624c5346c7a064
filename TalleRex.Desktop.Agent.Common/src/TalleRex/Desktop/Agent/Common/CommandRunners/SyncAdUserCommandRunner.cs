/*
 * Forwards an AD user sync command to the service manager, but only when a manager exists and
 * reports AD sync as enabled. Each early exit is logged, and a failing sync call is logged with
 * the user's UPN and remote id instead of being rethrown.
 */
using System;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Providers.WinAgent.Commands.ADSync;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(SyncAdUserCommand))]
    public class SyncAdUserCommandRunner : ICommandRunner
    {
       public void Execute(object command, int commandId)
        {
            SyncAdUserCommand adUserCommand = (SyncAdUserCommand)command;
            Log.For(typeof(CommunicationService)).Info("Start SyncAdUserCommand...");

            var serviceManager = AppHelper.GetServiceManager();
            // A missing manager ends the command with an error log entry and no exception.
            if (serviceManager == null)
            {
                Log.For(typeof(CommunicationService)).Error("Service manager equals null.");
                return;
            }

            try
            {                
                // The enabled check sits inside the try, so a failure while checking is logged the
                // same way as a failed sync.
                if (!serviceManager.IsAdSyncEnabled())
                {
                    Log.For(typeof(CommunicationService)).Info("AdSync is disabled. Stop sync.");
                    return;
                }
                Log.For(typeof(CommunicationService)).Info("AdSync is enabled.");
                serviceManager.SyncAdUser(adUserCommand.UserPrincipalName, adUserCommand.UserData);
            }
            catch (Exception ex)
            {
                Log.For(typeof(CommunicationService)).Error(
                    $"Sync AD user (Upn: {adUserCommand.UserPrincipalName}, RemoteAdUserId: {adUserCommand.RemoteAdUserId}) failed. Please check ServiceManager.log for details.",
                    ex);
                // Returning here keeps the success message below for syncs that completed.
                return;
            }

            Log.For(typeof(CommunicationService)).Info("SyncAdUserCommand executed successfully");
        }
    }
}
