/*
 * Hands out log4net loggers named after a type's short name, loading the XML configuration once,
 * on first use of the class.
 */
using System;
using log4net;
using log4net.Config;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    public static class DeviceInfoLog
    {
        static DeviceInfoLog()
        {
            XmlConfigurator.Configure();
        }

        public static ILog For(Type objectType)
        {
            // A null type gives a logger named by the empty string.
            return LogManager.GetLogger(objectType?.Name ?? String.Empty);
        }
    }
}
