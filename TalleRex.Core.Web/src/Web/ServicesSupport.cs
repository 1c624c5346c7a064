// Pieces that Services.Init (TalleRexServices.cs) uses: the debugger trace listener, the program's own assemblies,
// the module that logs uncaught errors and the Basic realm.
using System;
using System.Diagnostics;
using System.IO;
using System.Web;

namespace TalleRex.Core.Web
{
    /// <summary>Hands trace and debug output to an attached debugger.</summary>
    public class DebuggerTraceListener : TraceListener
    {
        public override void Write(string message)
        {
            if (Debugger.IsLogging())
                Debugger.Log(0, null, message);
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }
    }

    /// <summary>The program's own assemblies: the ones in its bin folder, loaded so that their services and resources are found.</summary>
    public static class DefaultAssemblies
    {
        public static void Load()
        {
            var bin = Paths.Map("~/bin");
            if (!Directory.Exists(bin))
                return;
            foreach (var file in Directory.GetFiles(bin, "TalleRex.*.dll"))
                AssemblyLoader.Load(Path.GetFileNameWithoutExtension(file), true);
        }
    }

    /// <summary>Writes the errors that no code caught, of requests and of other threads, to the log.</summary>
    public class UnhandledExceptionModule : IHttpModule
    {
        static bool initialized;

        public static void Init()
        {
            if (initialized) return;
            initialized = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => Log.WriteError("Unhandled exception", args.ExceptionObject as Exception);
            Microsoft.Web.Infrastructure.DynamicModuleHelper.DynamicModuleUtility.RegisterModule(typeof(UnhandledExceptionModule));
        }

        public void Init(HttpApplication app)
        {
            app.Error += (sender, args) => Log.WriteError("Unhandled exception in " + app.Request.RawUrl, app.Server.GetLastError());
        }

        public void Dispose()
        {
        }
    }

    public static class SecurityExtensions
    {
        /// <summary>The realm of the Basic challenges and credentials: the server's name, unless one is set.</summary>
        public static void Init()
        {
            if (string.IsNullOrEmpty(Security.Realm))
                Security.Realm = Environment.MachineName;
        }
    }
}
