/*
 * Reads typed parameters from a background task and converts each value. Whenever reading or
 * conversion throws, the failure is logged through the task manager and a caller-supplied default
 * is returned.
 */
namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    using global::TalleRex.CoreEnterpriseServer;
    using System;

    public static class ScheduleTaskParametersHelper
    {
        /// <summary>
        /// Only a string equal to true, ignoring case, yields true; any other string yields false
        /// without logging, while a non-string value fails the cast and returns the default.
        /// </summary>
        public static bool GetBoolParameter(BackgroundTask topTask, string parameterName, Lazy<ITaskManager> taskManager, bool defaultValueIfError = false)
        {
            try
            {
                return String.Compare((string)topTask.GetParamValue(parameterName), "true", true) == 0;
            }
            catch (Exception ex)
            {
                // The lazy task manager is resolved only on this error path, so successful reads
                // never create it.
                taskManager.Value.WriteError(ex,
                                  String.Format("Error get bool parameter: '{0}'. Default value:'{1}'. Exception:{2}.",
                                                   parameterName, defaultValueIfError, ex.Message));
                return defaultValueIfError;
            }
        }

        /// <summary>
        /// A null value converts to 0 instead of the default; a non-numeric string throws and
        /// returns the default, which is 80 unless given.
        /// </summary>
        public static int GetIntParameter(BackgroundTask topTask, string parameterName, Lazy<ITaskManager> taskManager,
                                             int defaultValueIfError = 80)
        {
            try
            {
                return Convert.ToInt32(topTask.GetParamValue(parameterName));
            }
            catch (Exception ex)
            {
                taskManager.Value.WriteError(ex,
                                  String.Format("Error get int parameter: '{0}'. Default value:'{1}'. Exception:{2}.",
                                                   parameterName, defaultValueIfError, ex.Message));
                return defaultValueIfError;
            }
        }

        public static string GetStringParameter(BackgroundTask topTask, string parameterName, Lazy<ITaskManager> taskManager,
                                             string defaultValueIfError = "")
        {
            try
            {
                // Convert.ToString turns a null value into an empty string, so a null value does
                // not reach the catch.
                return Convert.ToString(topTask.GetParamValue(parameterName));
            }
            catch (Exception ex)
            {
                taskManager.Value.WriteError(ex,
                                  "Error get string parameter: '" + parameterName + "'. Default value:'" + defaultValueIfError + "'. Exception:" + ex.Message + ".");
                return defaultValueIfError;
            }
        }

        /// <summary>
        /// Unlike the other readers, the default comes before the task manager and has no preset
        /// value; a null value converts to 0.
        /// </summary>
        public static decimal GetDecimalParameter(BackgroundTask topTask, string parameterName, decimal defaultValueIfError, Lazy<ITaskManager> taskManager)
        {
            try
            {
                return Convert.ToDecimal(topTask.GetParamValue(parameterName));
            }
            catch (Exception ex)
            {
                taskManager.Value.WriteError(ex, String.Format("Error get decimal parameter: '{0}'. Default value:'{1}'. Exception:{2}.", parameterName, defaultValueIfError, ex.Message));
                return defaultValueIfError;
            }
        }
    }
}
