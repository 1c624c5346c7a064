/*
 * Reads typed values from a background task's parameters: each getter converts what GetParamValue
 * returns and, when reading or converting throws, writes a warning through the task manager and
 * returns the caller's default. The bool, int, string and decimal getters are extension methods on
 * BackgroundTask, while the others take the task as an ordinary argument and check it for null
 * inside the try, so a null task also ends in the default. A missing value reaches the default
 * only in the date, date-time and enum getters; the others return false, 0 or null.
 */
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

public static class ScheduleTaskParametersHelper
{
    /// <summary>
    /// Only a case-insensitive "true" gives true; any other value gives false without the default.
    /// The default is used only when reading throws.
    /// </summary>
    public static bool GetBoolParameter(this BackgroundTask topTask, string parameterName, ITaskManager taskManager,
        bool defaultValueIfError = false)
    {
        try
        {
            // The cast throws InvalidCastException when the stored value is not a string, for
            // example a boxed bool, so such a value returns defaultValueIfError. A null value
            // casts to null, compares unequal and gives false.
            return string.Compare((string)topTask.GetParamValue(parameterName), "true", true) == 0;
        }
        catch (Exception e)
        {
            taskManager.WriteWarning(
                $"Error get bool parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{e.Message}.");
            return defaultValueIfError;
        }
    }

    /// <summary>
    /// The default is 80 unless the caller passes one. A missing value converts to 0, not the
    /// default.
    /// </summary>
    public static int GetIntParameter(this BackgroundTask topTask, string parameterName, ITaskManager taskManager,
        int defaultValueIfError = 80)
    {
        try
        {
            // Strings are parsed with the current culture, so "12.5" throws and returns the
            // default. A stored double is rounded to even, so 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32(topTask.GetParamValue(parameterName));
        }
        catch (Exception e)
        {
            taskManager.WriteWarning(
                $"Error get int parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{e.Message}.");
            return defaultValueIfError;
        }
    }

    /// <summary>
    /// The default applies only when GetParamValue throws, because Convert.ToString on a non-null
    /// value does not fail.
    /// </summary>
    public static string GetStringParameter(this BackgroundTask topTask, string parameterName, ITaskManager taskManager,
        string defaultValueIfError = "")
    {
        try
        {
            object value = topTask.GetParamValue(parameterName);
            // A missing value returns null, not defaultValueIfError.
            return value is null ? null : Convert.ToString(value);
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning(
                $"Error get string parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{ex.Message}.");
            return defaultValueIfError;
        }
    }

    /// <summary>
    /// The default comes before the task manager here, unlike the extension getters above. A null
    /// value converts to 0 and strings are parsed with the current culture.
    /// </summary>
    public static decimal GetDecimalParameter(this BackgroundTask topTask, string parameterName, decimal defaultValueIfError,
        ITaskManager taskManager)
    {
        try
        {
            return Convert.ToDecimal(topTask.GetParamValue(parameterName));
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning(
                $"Error get decimal parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{ex.Message}.");
            return defaultValueIfError;
        }
    }

    public static double GetDoubleParameter(BackgroundTask topTask, string parameterName, double defaultValueIfError,
        ITaskManager taskManager)
    {
        try
        {
            // Throwing inside the try turns a null task into a logged warning and the default, not
            // an exception to the caller.
            ArgumentNullException.ThrowIfNull(topTask);
            return Convert.ToDouble(topTask.GetParamValue(parameterName));
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning(
                $"Error get double parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{ex.Message}.");
            return defaultValueIfError;
        }
    }

    /// <summary>
    /// Parses with the current culture. A missing value parses an empty string, which throws, so
    /// the default is returned.
    /// </summary>
    public static DateTimeOffset GetDateParameter(BackgroundTask topTask, string parameterName,
        DateTime defaultValueIfError, ITaskManager taskManager)
    {
        try
        {
            ArgumentNullException.ThrowIfNull(topTask);
            // A string without an offset gets the local offset. The DateTime default converts
            // implicitly, so a Utc default gets offset zero and any other kind gets the local
            // offset.
            return DateTimeOffset.Parse(topTask.GetParamValue(parameterName)?.ToString() ?? string.Empty);
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning(
                $"Error get DateTime parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{ex.Message}.");
            return defaultValueIfError;
        }
    }

    public static DateTime GetDateTimeParameter(BackgroundTask topTask, string parameterName,
        DateTime? defaultValueIfError, ITaskManager taskManager)
    {
        try
        {
            ArgumentNullException.ThrowIfNull(topTask);
            string value = topTask.GetParamValue(parameterName)?.ToString();
            if (string.IsNullOrEmpty(value))
            {
                // With a null default this returns DateTime.MinValue.
                return defaultValueIfError.GetValueOrDefault();
            }

            // Invariant culture keeps month and day order independent of the server culture. A
            // string with an offset or Z is converted to local time.
            return DateTime.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture,
                global::System.Globalization.DateTimeStyles.None);
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning(
                $"Error get DateTime parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{ex.Message}.");
            // A failed parse also falls back to DateTime.MinValue when the default is null.
            return defaultValueIfError.GetValueOrDefault();
        }
    }

    public static T GetEnumParameter<T>(BackgroundTask topTask, string parameterName, T defaultValueIfError,
        ITaskManager taskManager)
        where T : struct, Enum
    {
        try
        {
            ArgumentNullException.ThrowIfNull(topTask);
            string value = topTask.GetParamValue(parameterName)?.ToString();
            if (string.IsNullOrEmpty(value))
            {
                // An empty or missing value returns the default without writing a warning.
                return defaultValueIfError;
            }

            // Matching ignores case. A numeric string also parses, even when it matches no defined
            // member.
            return Enum.Parse<T>(value, true);
        }
        catch (Exception ex)
        {
            taskManager.WriteWarning(
                $"Error get enum parameter: '{parameterName}'. Default value:'{defaultValueIfError}'. Exception:{ex.Message}.");
            return defaultValueIfError;
        }
    }
}
