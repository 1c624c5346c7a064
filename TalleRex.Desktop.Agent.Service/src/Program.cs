using System;
using System.ServiceProcess;
using System.Threading;
using TalleRex.Desktop.Agent.Service.Services;

namespace TalleRex.Desktop.Agent.Service
{
    public static class Program
    {
        /// <summary>
        /// Runs the agent under the service control manager on Windows. Off Windows, where there
        /// is no service control manager, it runs in this process until Enter is pressed (with no
        /// console input, until the process is ended).
        /// </summary>
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                Log.For(typeof(Program)).Fatal("Unhandled exception", e.ExceptionObject as Exception);

            var service = new AgentService();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                ServiceBase.Run(service);
                return;
            }

            service.StartAgent();
            if (Console.IsInputRedirected)
                Thread.Sleep(Timeout.Infinite);
            else
                Console.ReadLine();
            service.StopAgent();
        }
    }
}
