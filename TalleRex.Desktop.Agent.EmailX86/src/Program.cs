/*
 * Runs a short-lived process that makes one call to EmailService.CreateEmailAccount and logs
 * around it.
 */
using System;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.EmailX86
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            try
            {
                Log.For(null).Info("TalleRex.Desktop.Agent.EmailX86.exe process starting...");
                EmailService.CreateEmailAccount();
                // Reached only when account creation returns normally.
                Log.For(null).Info("TalleRex.Desktop.Agent.EmailX86.exe process stopped.");
            }
            catch (Exception ex)
            {
                // Any exception is logged here and not rethrown, so Main still returns normally.
                Log.For(null).Error(ex.Message, ex);
            }
        }
    }
}
