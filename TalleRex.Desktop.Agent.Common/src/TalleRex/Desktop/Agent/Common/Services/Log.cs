using System;
using log4net;
using log4net.Config;

namespace TalleRex.Desktop.Agent.Common.Services
{
	public class Log
	{
		static Log()
		{
			// Runs once per process, before the first logger is returned, reading log4net settings
			// from the application config.
			XmlConfigurator.Configure();
		}

		/// <summary>
		/// A null object, or a null type in the overload below, gets the logger named by the empty
		/// string.
		/// </summary>
		public static ILog For(object loggedObject)
		{
			return loggedObject != null ? For(loggedObject.GetType()) : For((Type)null);
		}

		public static ILog For(Type objectType)
		{
			return objectType != null ? LogManager.GetLogger(objectType.Name) : LogManager.GetLogger(string.Empty);
		}
	}
}
