/*
 * Starts the configuration UI as a single instance, using a named mutex keyed on the branding's
 * form text. The first launch installs exception handlers and runs ConfigurationForm inside a
 * SessionEventsListener. A later launch exits at once when started with the FromService argument,
 * and otherwise finds the running windows by title and brings them forward. Errors on either path
 * are logged and reported in a message box.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.User.Services;
using TalleRex.Desktop.Agent.Configuration.Branding;
using TalleRex.Desktop.Agent.Configuration.Helpers;
using TalleRex.Desktop.Agent.Configuration.Properties;

namespace TalleRex.Desktop.Agent.Configuration
{
    static class Program
    {
        public static bool IsSytera => true;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [HandleProcessCorruptedStateExceptions]
        static void Main()
        {
            // IsSytera is always true, so the Sytera branding is always used.
            var brandingProvider = IsSytera
                ? (IBrandingProvider)new SyteraBrandingProvider()
                : new TalleRexBrandingProvider();

            Log.For().Info($"Start {brandingProvider.FormText} process");

            // Runs before the instance check, so every launch executes it, including launches that
            // exit at once.
            ApiService.SetupSecurityProtocol();

            bool createdNew;
            // The using block keeps the mutex open until the form closes, and while it is open
            // later launches get createdNew false.
            using (var mutex = new Mutex(true, brandingProvider.FormText, out createdNew))
            {
                Log.For().Info($"Mutex: {createdNew}");
                try
                {
                    if (createdNew)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.ThreadException += Application_ThreadException;
                        // Set before any form exists, because the unhandled exception mode can
                        // only be set before controls are created.
                        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                        var form = new ConfigurationForm();
                        using (new SessionEventsListener(form))
                        {
                            Application.Run(form);
                        }
                    }
                    else
                    {
                        // Index 0 is the program path, so index 1 is the first real argument.
                        var arg = Environment.GetCommandLineArgs().Length > 1
                            ? Environment.GetCommandLineArgs()[1]
                            : null;
                        if (arg != null && arg == "FromService")
                        {
                            return;
                        }

                        // Any top-level window whose title contains the form text matches, so more
                        // than one handle can be raised.
                        var hWnds = WindowHelper.FindWindowsWithText(brandingProvider.FormText);
                        Log.For().Info($"Found {hWnds.Count} windows with {brandingProvider.FormText} title");
                        foreach (var hWnd in hWnds)
                        {
                            // Shown in the normal state before being brought forward, so a
                            // minimized window does not stay minimized.
                            WindowsApiService.ShowWindow(hWnd, WindowsApiService.SwShownormal);
                            WindowsApiService.SetForegroundWindow(hWnd);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.For().Error(ex, ex.Message);
                    MessageBox.Show(Resources.StartApplicationErrorText, Resources.StartApplicationErrorCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Log.For().Error(e.Exception, "Unhandled Thread Exception");
            MessageBox.Show($"{e.Exception.Message}\n\n{e.Exception.StackTrace}",
                "Unhandled Thread Exception. Please contact support.");
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and need not be an Exception, hence the as cast.
            var ex = e.ExceptionObject as Exception;
            Log.For().Error(ex, "Unhandled UI Exception");
            MessageBox.Show($"{ex?.Message}\n\n{ex.StackTrace}",
                "Unhandled UI Exception. Please contact support.");
        }
    }
}
