using System.Text.Json;
using System.Text.Json.Serialization;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code
{
    /// <summary>
    /// Task-log helpers of the enterprise server's controllers and scheduler tasks: the item name of
    /// the running task, and a method's variables written as task parameters.
    /// </summary>
    public static class LogExtension
    {
        /// <summary>
        /// Names the item the running task works on, as the task list and log show it.
        /// </summary>
        public static void SetItemName(this string itemName, ITaskManager taskManager)
        {
            taskManager.ItemName = itemName;
        }

        /// <summary>
        /// Writes each property of variables (usually an anonymous object of local variables,
        /// e.g. new { deviceGuid, itemId }) as a task parameter named prefix + property name.
        /// </summary>
        public static void WriteVariables(this object variables, ITaskManager taskManager, string prefix = "")
        {
            if (variables == null)
                return;

            foreach (var property in variables.GetType().GetProperties())
            {
                taskManager.WriteParameter((prefix ?? string.Empty) + property.Name, property.GetValue(variables));
            }
        }

        private static readonly JsonSerializerOptions WriteObjectOptions = new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.IgnoreCycles };

        /// <summary>
        /// Writes the value's type and fields to the current task's log before the value is saved or sent.
        /// </summary>
        public static void WriteObject(this object value, ITaskManager taskManager) =>
            taskManager.Write($"{value?.GetType().Name}: {JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), WriteObjectOptions)}");
    }
}
