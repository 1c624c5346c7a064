/*
 * Reads send connector address spaces from Exchange through an in-process PowerShell runspace
 * loaded with the Exchange management snap-in. The runspace is opened once in the constructor,
 * reused by every command, and closed by Dispose, so an instance must be disposed when done.
 * GetSendConnectorsAddresses runs Get-SendConnector through ExecuteShellCommand and reads each
 * result with the static property helpers, returning the lowercased addresses that end in the sbr
 * suffix.
 */
using Microsoft.Exchange.Data;
using TalleRex.SbrAgent.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.SbrAgent
{
    public class ExchangeManager : IDisposable
    {
        private readonly AgentConfig _config;
        private readonly Runspace _runSpace;

        public ExchangeManager(AgentConfig config)
        {
            _config = config;
            // Opening happens here, so a failure to open the runspace surfaces as an exception
            // from the constructor.
            _runSpace = OpenRunspace();
        }

        protected string ExchangeSnapInName => "Microsoft.Exchange.Management.PowerShell.E2010";

        public void Dispose()
        {
            CloseRunspace(_runSpace);
        }

        private Runspace OpenRunspace()
        {
            LogHelper.InfoDetail(_config, "OpenRunspace start");
            var config = RunspaceConfiguration.Create();
            // A snap-in failure is only logged; the runspace is still created and opened without
            // it.
            config.AddPSSnapIn(ExchangeSnapInName, out var exSnapInException);
            if (exSnapInException != null)
            {
                LogHelper.InfoError(_config, "Exchange SnapIn error.", exSnapInException);
            }
            var runspace = RunspaceFactory.CreateRunspace(config);
            runspace.Open();
            runspace.SessionStateProxy.SetVariable("ConfirmPreference", "none"); // for non-interactive mode

            LogHelper.InfoDetail(_config, "OpenRunspace end");
            return runspace;
        }

        protected void CloseRunspace(Runspace runspace)
        {
            try
            {
                LogHelper.InfoDetail(_config, "CloseRunspace start");
                // Close is only attempted on an opened runspace, while Dispose runs in either
                // case; any exception is logged rather than propagated out of Dispose.
                if (runspace != null && runspace.RunspaceStateInfo.State == RunspaceState.Opened)
                {
                    runspace.Close();
                }
                runspace?.Dispose();
                LogHelper.InfoDetail(_config, "CloseRunspace end");
            }
            catch (Exception ex)
            {
                LogHelper.InfoError(_config, "CloseRunspace error.", ex);
            }
        }

        /// <summary>
        /// Runs one command in its own pipeline. Non-terminating errors are read from the
        /// pipeline's error stream and each is logged, then a single exception is thrown after the
        /// pipeline is disposed, so callers get either the results or an exception.
        /// </summary>
        protected virtual Collection<PSObject> ExecuteShellCommand(Runspace runSpace, Command cmd)
        {
            Collection<PSObject> results;
            var invokeError = false;
            LogHelper.InfoDetail(_config, "ExecuteShellCommand cmd: " + cmd?.CommandText);
            var pipeline = runSpace.CreatePipeline();
            using (pipeline)
            {
                pipeline.Commands.Add(cmd);
                results = pipeline.Invoke();
                if (pipeline.Error != null && pipeline.Error.Count > 0)
                {
                    foreach (var item in pipeline.Error.NonBlockingRead())
                    {
                        invokeError = true;
                        LogHelper.InfoError(_config, $"ExecuteShellCommand Invoke error: {item}, ExecuteShellCommand cmd: {cmd?.CommandText}");
                    }
                }
            }
            if (invokeError)
            {
                throw new Exception("Invoke error.");
            }
            return results;
        }

        /// <summary>
        /// Casts the named member's value directly; a value of another type throws
        /// InvalidCastException, while a null value passes through as null for reference types.
        /// </summary>
        public static T GetProperty<T>(PSObject obj, string name)
        {
            return (T)obj.Members[name].Value;
        }

        /// <summary>
        /// Returns defaultValue when the member's value is null, otherwise its ToString text.
        /// </summary>
        public static string GetString(PSObject obj, string name, string defaultValue = "")
        {
            if (obj.Members[name].Value != null)
            {
                return obj.Members[name].Value.ToString();
            }
            return defaultValue;
        }

        /// <summary>
        /// Convert.ToBoolean turns null into false, so a connector with no Enabled value is treated
        /// as disabled.
        /// </summary>
        public static bool GetBool(PSObject obj, string name)
        {
            return Convert.ToBoolean(obj.Members[name].Value);
        }

        public string[] GetSendConnectorsAddresses()
        {
            LogHelper.InfoDetail(_config, "GetSendConnectorsAddresses start");
            var senderDomainsSet = new List<string>();
            var cmd = new Command("Get-SendConnector");
            var results = ExecuteShellCommand(_runSpace, cmd);
            // A null or empty result gives an empty array, never null.
            if (results == null || results.Count == 0)
            {
                LogHelper.InfoDetail(_config, "No send connectors found");
                return senderDomainsSet.ToArray();
            }
            foreach (var item in results)
            {
                var name = ExchangeManager.GetString(item, "Name");
                var enabled = ExchangeManager.GetBool(item, "Enabled");
                if (!enabled)
                {
                    LogHelper.InfoDetail(_config, $"SendConnector {name} is disabled");
                    continue;
                }

                // A null address space list skips the connector rather than failing.
                var addressSpaces = ExchangeManager.GetProperty<MultiValuedProperty<AddressSpace>>(item, "AddressSpaces");
                if (addressSpaces == null)
                {
                    LogHelper.InfoDetail(_config, $"AddressSpaces is empty for SendConnector: {name}.");
                    continue;
                }

                // Addresses are lowercased before the suffix test, so example.com.SBR is kept as
                // example.com.sbr. Entries are appended in connector order with no removal of
                // duplicates across connectors.
                var set = addressSpaces
                    .Select(a => a.Address?.ToLower())
                    .Where(a => a != null)
                    .ToList()
                    .Where(a => a.EndsWith(AgentConfig.DOMAIN_SUFFIX));

                // Count() enumerates the deferred suffix filter once for logging, and AddRange
                // enumerates it again.
                LogHelper.InfoDetail(_config, $"SendConnector {name} has {set.Count()} sbr addresses.");

                senderDomainsSet.AddRange(set);
            }

            LogHelper.InfoDetail(_config, "GetSendConnectorsAddresses end");
            return senderDomainsSet.ToArray();
        }
    }
}
