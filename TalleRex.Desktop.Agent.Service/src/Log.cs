/*
 * Hands out log4net loggers named by a type's short name, loading the XML configuration once,
 * before any logger is handed out.
 */
using System;
using log4net;
using log4net.Config;


namespace TalleRex.Desktop.Agent.Service.Services
{
    public class Log
    {
        static Log()
        {
            XmlConfigurator.Configure();
        }

        public static ILog For(object loggedObject)
        {
            // A null object falls through to the empty-named logger.
            return loggedObject == null ? For((Type)null) : For(loggedObject.GetType());
        }

        public static ILog For(Type objectType)
        {
            // Name omits the namespace, so same-named types in different namespaces share one
            // logger.
            return objectType == null ? LogManager.GetLogger(string.Empty) : LogManager.GetLogger(objectType.Name);
        }
    }
}
