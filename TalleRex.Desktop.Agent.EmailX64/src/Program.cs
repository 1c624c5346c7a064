/*
 * Runs one account-creation pass through EmailService, logging start and stop, and logs any
 * exception rather than letting it escape Main.
 */
using TalleRex.Desktop.Agent.Common.Services;
using System;

namespace TalleRex.Desktop.Agent.EmailX64
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Log.For()
                   .Info("TalleRex.Desktop.Agent.EmailX64.exe process starting...");

                EmailService.CreateEmailAccount();

                Log.For()
                    .Info("TalleRex.Desktop.Agent.EmailX64.exe process stopped.");
            }
            catch (Exception e)
            {
                // On failure the stop message is skipped, and the exception is logged but not
                // rethrown.
                Log.For()
                    .Error(e.Message, e);
            }
        }
    }
}
