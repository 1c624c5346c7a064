using System;

namespace TalleRex.Core
{
    /// <summary>
    /// The log that providers and the server agent's services write to: messages are formatted
    /// with their arguments and handed to the server's log (TalleRex.Base.Log.Log).
    /// </summary>
    public static class Log
    {
        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        /// <summary>A call starts: "START {message}".</summary>
        public static void WriteStart(string format, params object[] args)
        {
            TalleRex.Base.Log.Log.WriteInfo("START " + Format(format, args));
        }

        /// <summary>A call ends: "END {message}".</summary>
        public static void WriteEnd(string format, params object[] args)
        {
            TalleRex.Base.Log.Log.WriteInfo("END " + Format(format, args));
        }

        public static void WriteInfo(string format, params object[] args)
        {
            TalleRex.Base.Log.Log.WriteInfo(Format(format, args));
        }

        /// <summary>A web method call starts or ends: its name, the provider it reaches, and the error it ended with.</summary>
        public static void WriteMethod(string method, string provider, Exception error, bool start)
        {
            var text = (start ? "START " : "END ") + method + (provider != null ? " (" + provider + ")" : "");
            if (error != null)
                TalleRex.Base.Log.Log.WriteError(text, error);
            else
                TalleRex.Base.Log.Log.WriteInfo(text);
        }

        public static void WriteWarning(string format, params object[] args)
        {
            TalleRex.Base.Log.Log.WriteWarning(Format(format, args));
        }

        public static void WriteError(string message, Exception ex)
        {
            TalleRex.Base.Log.Log.WriteError(message, ex);
        }

        public static void WriteError(Exception ex)
        {
            TalleRex.Base.Log.Log.WriteError(ex);
        }

        public static void WriteError(string format, params object[] args)
        {
            TalleRex.Base.Log.Log.WriteError(Format(format, args));
        }
    }
}
