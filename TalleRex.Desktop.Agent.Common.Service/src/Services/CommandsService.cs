/*
 * Runs agent commands by scanning the executing assembly for a runner whose CommandRunner
 * attribute names the command's type. It then deserializes the JSON content into that type and
 * executes it on a pool task. Results reach the caller only through the complete and error
 * callbacks. Command type strings are matched by bare type name, ignoring namespace and assembly
 * qualifier.
 */
using Microsoft.VisualBasic.Logging;
using TalleRex.Desktop.Agent.Common.Service.CommandRunners;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using NLog;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public class CommandsService : Singleton<CommandsService>
    {
        private CommandsService() { }

        public void Execute<T>(AgentCommand agentCommand, T arg, Action<T> complete, Action<T, bool, Exception> error)
        {
            ICommandRunner runner = null;
            Type commandType = null;

            try
            {
                // Reflection or runner construction can throw; in that case the failure goes to
                // error and nothing runs.
                runner = this.GetRunnerForCommand(agentCommand.CommandType, out commandType);
            }
            catch (Exception ex)
            {
                // runner is never assigned when the lookup throws, so the flag falls back to
                // false.
                error(arg, runner?.ReturnMessageBackOnError ?? false, ex);
                return;
            }

            if (runner == null)
            {
                error(arg, false, new Exception("Command " + agentCommand.CommandType + " does not have a runner."));
                return;
            }

            Task t = Task.Run(() =>
            {
                try
                {
                    // Bad JSON is caught below and reported with the runner's
                    // ReturnMessageBackOnError setting.
                    var command = JsonConvert.DeserializeObject(agentCommand.SerializedContent, commandType);

                    // Nulling both callbacks after Completed fires stops the invoke below and the
                    // catch from reporting again.
                    runner.Completed += (s, e) =>
                    {
                        complete(arg);
                        complete = null;
                        error = null;
                    };

                    runner.Execute(command);

                    complete?.Invoke(arg);
                }
                catch (Exception ex)
                {
                    error?.Invoke(arg, runner.ReturnMessageBackOnError, ex);
                }
            });

            // Long-running runners return at once and report later from the pool thread; the
            // others block the caller until the task finishes.
            if (!runner.IsLongRunning)
                t.Wait();
        }

        private ICommandRunner GetRunnerForCommand(String commandTypeStr, out Type commandType)
        {
            var runners = Assembly.GetExecutingAssembly().GetTypes()
                            .Where(t => t.GetInterfaces().Any(i => i == typeof(ICommandRunner)));

            var commandTypeName = GetCommandTypeName(commandTypeStr);

            foreach (Type type in runners)
            {
                var attr = (CommandRunnerAttribute)type.GetCustomAttributes(typeof(CommandRunnerAttribute), false).FirstOrDefault();
                // Only simple names are compared, so the first runner whose attribute type has
                // that name wins, whatever its namespace.
                if (attr != null && attr.CommandType.Name == commandTypeName)
                {
                    commandType = attr.CommandType;
                    return (ICommandRunner)Activator.CreateInstance(type);
                }
            }

            commandType = null;
            return null;
        }

        public bool IsUserLessCommand(string commandType)
        {
            return GetCommandTypeName(commandType) == nameof(UserlessRegistredCommand);
        }

        private string GetCommandTypeName(string commandType)
        {
            // Keeps the text before the first comma, then its last dotted segment:
            // "A.B.RebootCommand, A.B" gives "RebootCommand".
            return commandType.Split(',').First().Trim().Split('.').Last();
        }
    }
}
