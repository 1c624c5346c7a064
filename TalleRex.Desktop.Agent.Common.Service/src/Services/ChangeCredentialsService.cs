/*
 * Hands a credential change from a command to a separate configuration process and blocks the
 * caller until that process collects it. ChangeCredentials stores the command in a static map
 * keyed by lower-cased user name, signals each running process with the configured name through a
 * global named event that carries its process id, and then waits on the entry's AutoResetEvent.
 * GetCredentialsForChange removes the entry and sets that event, which releases the waiting
 * caller.
 */
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public class ChangeCredentialsService : Singleton<ChangeCredentialsService>
    {
        /// <summary>
        /// Keyed by lower-cased user name; each entry pairs the latest command with an event that
        /// every pending request for that user shares.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Tuple<ChangeCredentialsCommand, AutoResetEvent>> _pendingChanges = new ConcurrentDictionary<string, Tuple<ChangeCredentialsCommand, AutoResetEvent>>();

        public void ChangeCredentials( ChangeCredentialsCommand cmd )
        {
            try
            {
                Log.Info( "ChangeCredentials - UserName: " + cmd.UserName + "." );
                // A second command for the same user replaces the stored command but keeps the
                // existing event, so only the newest credentials are handed out and all callers
                // waiting on that user wake from the same pickup.
                _pendingChanges.AddOrUpdate( cmd.UserName.ToLower(), userName => new Tuple<ChangeCredentialsCommand, AutoResetEvent>( cmd, new AutoResetEvent( false ) ), ( userName, item ) => new Tuple<ChangeCredentialsCommand, AutoResetEvent>( cmd, item.Item2 ) );

                foreach ( var process in ProcessService.Inst.GetProcessesByName( ConfigurationManager.AppSettings["ConfigurationProcessName"] ) )
                {
                    try
                    {
                        Log.Info( string.Format( "EventWaitHandle.OpenExisting runing for {0}", process.Id ) );
                        // A failure to open or set one process's event is logged and skipped, so
                        // the remaining processes are still signalled.
                        NamedEvent.OpenExisting( string.Format( @"Global\CredentialsChanged.{0}", process.Id ) ).Set();
                    }
                    catch ( Exception error )
                    {
                        Log.Warn( "EventWaitHandle.OpenExisting error: " + error );
                    }
                }

                // If GetCredentialsForChange has already removed the entry between the signal and
                // this lookup, no wait takes place.
                if ( _pendingChanges.TryGetValue( cmd.UserName.ToLower(), out var pending ) )
                {
                    try
                    {
                        // Blocks with no timeout until GetCredentialsForChange sets this event.
                        pending.Item2.WaitOne();
                    }
                    finally
                    {
                        // The waiter sets the shared event again after waking, so the next waiter
                        // on the same user is released by the same pickup.
                        pending.Item2.Set();
                    }
                }
            }
            catch ( Exception exception )
            {
                Log.Error( exception, "ChangeCredentials" );
            }
            finally
            {
                Log.Info( "ChangeCredentials - end." );
            }
        }

        public CredentialModel GetCredentialsForChange( string username )
        {
            try
            {
                Log.Info( "GetCredentialsForChange - UserName: " + username + "." );
                // TryRemove makes each pickup one-shot: a second call for the same user returns
                // null until a new command arrives.
                if ( _pendingChanges.TryRemove( username.ToLower(), out var pending ) )
                {
                    Log.Info( "GetCredentialsForChange - found." );
                    pending.Item2.Set();
                    return new CredentialModel( pending.Item1.UserName, pending.Item1.Password );
                }
                Log.Info( "GetCredentialsForChange - not found." );
                return null;
            }
            catch ( Exception exception )
            {
                Log.Error( exception, "GetCredentialsForChange" );
                return null;
            }
            finally
            {
                Log.Info( "GetCredentialsForChange - end." );
            }
        }
    }
}
