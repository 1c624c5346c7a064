/*
 * Runs Exchange Management Shell cmdlets through a PowerShell runspace to read and toggle a
 * mailbox's inbox rules and to deploy and control an SBR transport agent. The agent work copies
 * its assembly and config into the Exchange agents folder, writes its settings, and installs,
 * enables, disables or uninstalls it, then restarts the transport service. Each cmdlet-based
 * method opens a runspace, builds one Command, executes it and closes the runspace in finally, and
 * the read methods map the returned PSObjects into model objects. The rule toggles log failures
 * and return false, while the other methods log and rethrow. Deployment depends on order:
 * CopySbrDll must place the config before EditSbrConfig can load it, and InstallTransportAgent
 * registers the assembly at the same target path the copy wrote to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;
using System.Web;
using TalleRex.Providers.Base;
using TalleRex.Providers.Common;
using TalleRex.SbrAgent.Config;
using System.Linq;
using System.IO;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// Base class for Exchange providers
    /// </summary>
    public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
    {
        #region IExchangeServer - ExchangeMailboxRule

        /// <summary>
        /// Get mailbox rules.
        /// </summary>
        /// <param name="organizationid">OrganizationId</param>
        /// <param name="accountName">Account name</param>
        /// <param name="identity">Identity</param>
        /// <returns>Array of mailbox rules.</returns>
        public virtual ExchangeMailboxRuleInstance[] GetMailboxRules(string organizationid, string accountName, string identity)
        {
            // Turns a multi-valued property into one string, or null when the property is missing
            // or null. The value's BaseObject is read as an ArrayList and its strings are joined
            // with CRLF when linebreak is true, or with ", " otherwise. Every call in this file
            // passes true, so ["a","b"] becomes "a\r\nb".
            Func<PSObject, string, bool, string> getArrayFunc = (item, name, linebreak) =>
            {
                if (!item.Properties.Any(o => o.Name == name) || item.GetProperty(name) == null)
                {
                    return null;
                }
                else
                {
                    return string.Join((linebreak) ? "\r\n" : ", ", (item.GetProperty<PSObject>(name).BaseObject as System.Collections.ArrayList).Cast<string>());
                }
            };

            // Joins recipient-style values with ", " after cutting each one down to the text
            // between its first character and its last double quote. For example, "\"Sales\" <x>"
            // has its last quote at index 6, so Substring(1, 5) gives "Sales". Missing or null
            // properties give null.
            Func<PSObject, string, string> getMultiWords = (item, name) =>
            {
                if (!item.Properties.Any(o => o.Name == name) || item.GetProperty(name) == null)
                {
                    return null;
                }
                else
                {
                    return string.Join(", ", (item.GetProperty<PSObject>(name).BaseObject as System.Collections.ArrayList)
                        .Cast<string>().Select(o =>
                        {
                            // The null-conditional call makes lastindex an int?, so it is null for
                            // a null entry. The null entry itself is caught by the o == null test
                            // on the next line.
                            var lastindex = o?.LastIndexOf("\"");
                            // Null entries, one-character entries and entries whose last quote is
                            // missing (-1) or at index 0 or 1 pass through untouched. This keeps
                            // Substring from receiving a negative or zero length.
                            if (o == null || o.Length <= 1 || lastindex <= 1)
                                return o;
                            return o.Substring(1, lastindex.Value - 1);

                        }));
                }
            };

            // Pulls the byte count out of a size string shaped like "1.5 MB (1,572,864 bytes)".
            // The regex captures "1,572,864", the commas are removed, and the number is parsed as
            // long and cast to int, giving 1572864. Null or empty input gives null. A non-empty
            // string without the "(... bytes)" pattern yields an empty group, so long.Parse throws
            // and the outer catch logs and rethrows.
            Func<string, int?> getBytes = (val) =>
            {
                if (!string.IsNullOrEmpty(val))
                {
                    return (int)long.Parse((Regex.Match(val, @"\((?<result>.*) bytes\)").Groups["result"].Value.Replace(",", "")));
                }
                else
                {
                    return null;
                }
            };

            ExchangeLog.LogStart("GetMailboxRules");
            // Results collect here, so a null result from the shell still yields an empty array
            // rather than null.
            List<ExchangeMailboxRuleInstance> rslt = new List<ExchangeMailboxRuleInstance>();
            Runspace runSpace = null;
            try
            {
                runSpace = OpenRunspaceEx();
                Command cmd = new Command("Get-InboxRule");
                // Mailbox is always passed. Identity is added only when non-empty, so an empty
                // identity makes Get-InboxRule return every rule in the mailbox instead of a
                // single one.
                cmd.Parameters.Add("Mailbox", accountName);

                if (!string.IsNullOrEmpty(identity))
                {
                    cmd.Parameters.Add("Identity", identity);
                }

                Collection<PSObject> items = ExecuteShellCommand(runSpace, cmd);

                if (items != null)
                {
                    foreach (PSObject item in items)
                    {
                        // Each returned rule becomes one instance. Boolean, integer and enum
                        // values go through the PSObject helper extensions, and list values go
                        // through the local lambdas above. Date properties are parsed with
                        // DateTime.Parse, using the current culture, only when their string form
                        // is non-empty; otherwise they stay null.
                        ExchangeMailboxRuleInstance mailboxrule = new ExchangeMailboxRuleInstance()
                        {
                            Identity = GetMailboxRuleIdentity(item),
                            Priority = item.GetInt("Priority"),
                            MailboxRuleName = item.GetString("Name", ""),
                            Enabled = item.GetBool("Enabled"),

                            ApplyCategory = getArrayFunc(item, "ApplyCategory", true),
                            BodyContainsWords = getArrayFunc(item, "BodyContainsWords", true),
                            CopyToFolder = item.GetString("CopyToFolder", null),
                            DeleteMessage = item.GetBool("DeleteMessage"),
                            ExceptIfBodyContainsWords = getArrayFunc(item, "ExceptIfBodyContainsWords", true),
                            ExceptIfFlaggedForAction = item.GetNullableEnum<MailboxrRuleFlaggedForAction>("ExceptIfFlaggedForAction"),
                            ExceptIfFrom = getMultiWords(item, "ExceptIfFrom"),
                            ExceptIfFromAddressContainsWords = getArrayFunc(item, "ExceptIfFromAddressContainsWords", true),
                            ExceptIfHasAttachment = item.GetBool("ExceptIfHasAttachment"),
                            ExceptIfHasClassification = getArrayFunc(item, "ExceptIfHasClassification", true),
                            ExceptIfHeaderContainsWords = getArrayFunc(item, "ExceptIfHeaderContainsWords", true),
                            ExceptIfMessageTypeMatches = item.GetNullableEnum<MailboxrRuleMessageType>("ExceptIfMessageTypeMatches"),
                            ExceptIfMyNameInCcBox = item.GetBool("ExceptIfMyNameInCcBox"),
                            ExceptIfMyNameInToBox = item.GetBool("ExceptIfMyNameInToBox"),
                            ExceptIfMyNameInToOrCcBox = item.GetBool("ExceptIfMyNameInToOrCcBox"),
                            ExceptIfMyNameNotInToBox = item.GetBool("ExceptIfMyNameNotInToBox"),
                            ExceptIfReceivedAfterDate = (!string.IsNullOrEmpty(item.GetString("ExceptIfReceivedAfterDate", ""))) ? DateTime.Parse(item.GetString("ExceptIfReceivedAfterDate", "")) : (DateTime?)null,
                            ExceptIfReceivedBeforeDate = (!string.IsNullOrEmpty(item.GetString("ExceptIfReceivedBeforeDate", ""))) ? DateTime.Parse(item.GetString("ExceptIfReceivedBeforeDate", "")) : (DateTime?)null,
                            ExceptIfRecipientAddressContainsWords = getArrayFunc(item, "ExceptIfRecipientAddressContainsWords", true),
                            ExceptIfSentOnlyToMe = item.GetBool("ExceptIfSentOnlyToMe"),
                            ExceptIfSentTo = getMultiWords(item, "ExceptIfSentTo"),
                            ExceptIfSubjectContainsWords = getArrayFunc(item, "ExceptIfSubjectContainsWords", true),
                            ExceptIfSubjectOrBodyContainsWords = getArrayFunc(item, "ExceptIfSubjectOrBodyContainsWords", true),
                            ExceptIfWithImportance = item.GetNullableEnum<MailboxrRuleImportance>("ExceptIfWithImportance"),
                            ExceptIfWithinSizeRangeMaximum = getBytes(item.GetString("ExceptIfWithinSizeRangeMaximum", "")),
                            ExceptIfWithinSizeRangeMinimum = getBytes(item.GetString("ExceptIfWithinSizeRangeMinimum", "")),
                            ExceptIfWithSensitivity = item.GetNullableEnum<MailboxrRuleSensitivity>("ExceptIfWithSensitivity"),
                            FlaggedForAction = item.GetNullableEnum<MailboxrRuleFlaggedForAction>("FlaggedForAction"),
                            ForwardAsAttachmentTo = getMultiWords(item, "ForwardAsAttachmentTo"),
                            ForwardTo = getMultiWords(item, "ForwardTo"),
                            From = getMultiWords(item, "From"),
                            FromAddressContainsWords = getArrayFunc(item, "FromAddressContainsWords", true),
                            HasAttachment = item.GetBool("HasAttachment"),
                            HasClassification = getArrayFunc(item, "HasClassification", true),
                            HeaderContainsWords = getArrayFunc(item, "HeaderContainsWords", true),
                            MarkAsRead = item.GetBool("MarkAsRead"),
                            MarkImportance = item.GetNullableEnum<MailboxrRuleImportance>("MarkImportance"),
                            MessageTypeMatches = item.GetNullableEnum<MailboxrRuleMessageType>("MessageTypeMatches"),
                            MoveToFolder = item.GetString("MoveToFolder", null),
                            MyNameInCcBox = item.GetBool("MyNameInCcBox"),
                            MyNameInToBox = item.GetBool("MyNameInToBox"),
                            MyNameInToOrCcBox = item.GetBool("MyNameInToOrCcBox"),
                            MyNameNotInToBox = item.GetBool("MyNameNotInToBox"),
                            ReceivedAfterDate = (!string.IsNullOrEmpty(item.GetString("ReceivedAfterDate", ""))) ? DateTime.Parse(item.GetString("ReceivedAfterDate", "")) : (DateTime?)null,
                            ReceivedBeforeDate = (!string.IsNullOrEmpty(item.GetString("ReceivedBeforeDate", ""))) ? DateTime.Parse(item.GetString("ReceivedBeforeDate", "")) : (DateTime?)null,
                            RecipientAddressContainsWords = getArrayFunc(item, "RecipientAddressContainsWords", true),
                            RedirectTo = getMultiWords(item, "RedirectTo"),
                            SentOnlyToMe = item.GetBool("SentOnlyToMe"),
                            SentTo = getMultiWords(item, "SentTo"),
                            StopProcessingRules = item.GetBool("StopProcessingRules"),
                            SubjectContainsWords = getArrayFunc(item, "SubjectContainsWords", true),
                            SubjectOrBodyContainsWords = getArrayFunc(item, "SubjectOrBodyContainsWords", true),
                            WithImportance = item.GetNullableEnum<MailboxrRuleImportance>("WithImportance"),
                            WithinSizeRangeMinimum = getBytes(item.GetString("WithinSizeRangeMinimum", "")),
                            WithinSizeRangeMaximum = getBytes(item.GetString("WithinSizeRangeMaximum", "")),
                            WithSensitivity = item.GetNullableEnum<MailboxrRuleSensitivity>("WithSensitivity")
                        };

                        // These three properties are read only when the provider code is exactly
                        // "Exchange2016". Every other provider code leaves them at their defaults
                        // on the instance.
                        if (ProviderSettings.ProviderCode == "Exchange2016")
                        {
                            mailboxrule.ApplySystemCategory = getArrayFunc(item, "ApplySystemCategory", true);
                            mailboxrule.DeleteSystemCategory = getArrayFunc(item, "DeleteSystemCategory", true);
                            mailboxrule.PinMessage = item.GetBool("PinMessage");
                        }

                        rslt.Add(mailboxrule);
                    }
                }
            }
            catch (Exception e)
            {
                // The bare throw keeps the original stack trace. Because the runspace is closed in
                // finally, it is released on both paths, but LogEnd below is reached only on
                // success.
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("GetMailboxRules");
            return rslt.ToArray();
        }

        /// <summary>
        /// Enable mailbox rule.
        /// </summary>
        /// <param name="accountName">Acocunt name</param>
        /// <param name="identity">Identity</param>
        /// <returns>Result of operation.</returns>
        public virtual bool EnableMailboxRule(string accountName, string identity)
        {
            // The account name and identity are embedded in the start, end and error log lines, so
            // the log shows which rule was targeted.
            ExchangeLog.LogStart("Enable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.");
            Runspace runSpace = null;
            try
            {
                runSpace = OpenRunspaceEx();
                Command cmd = new Command("Enable-InboxRule");
                cmd.Parameters.Add("Identity", identity);
                cmd.Parameters.Add("Mailbox", accountName);
                // Confirm false together with Force true stops the cmdlet from prompting, which a
                // non-interactive runspace could not answer.
                cmd.Parameters.Add("Confirm", false);
                cmd.Parameters.Add("Force", true);

                ExecuteShellCommandEx(runSpace, cmd);

                // Returning inside try still runs the finally block first, so the runspace is
                // closed and LogEnd is written before true reaches the caller.
                return true;
            }
            catch (Exception e)
            {
                // The exception is swallowed after logging, and control falls through to return
                // false. Callers learn of a failure only through the return value, never through
                // an exception.
                ExchangeLog.LogError("Error on enable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'. Message:'" + e.ToString() + "'.", e);
            }
            finally
            {
                CloseRunspaceEx(runSpace);
                ExchangeLog.LogEnd("Enable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.");
            }

            return false;
        }

        /// <summary>
        /// Disable mailbox rule.
        /// </summary>
        /// <param name="accountName">Acocunt name</param>
        /// <param name="identity">Identity</param>
        /// <returns>Result of operation.</returns>
        public virtual bool DisableMailboxRule(string accountName, string identity)
        {
            // Mirrors EnableMailboxRule with Disable-InboxRule, using the same parameters, the
            // same non-interactive flags and the same false-on-failure contract.
            ExchangeLog.LogStart("Disable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.");
            Runspace runSpace = null;

            try
            {
                runSpace = OpenRunspaceEx();
                Command cmd = new Command("Disable-InboxRule");
                cmd.Parameters.Add("Identity", identity);
                cmd.Parameters.Add("Mailbox", accountName);
                cmd.Parameters.Add("Confirm", false);
                cmd.Parameters.Add("Force", true);

                ExecuteShellCommandEx(runSpace, cmd);

                // Success is reported as soon as the command runs without throwing. The finally
                // block still closes the runspace before the value is returned.
                return true;
            }
            catch (Exception e)
            {
                // The full exception text goes into the message. The exception is not rethrown, so
                // execution continues to return false.
                ExchangeLog.LogError("Erorr on Disable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'. Message:'" + e.ToString() + "'.", e);
            }
            finally
            {
                CloseRunspaceEx(runSpace);
                ExchangeLog.LogEnd("Disable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.");
            }
            return false;
        }

        #endregion

        #region IExchangeServer - TransportAgent

        /// <summary>
        /// Get SBR transport agent
        /// </summary>
        /// <returns>SBR Transport Agent</returns>
        public virtual TransportAgent GetSbrTransportAgent()
        {
            // Finds the SBR agent by comparing each agent's Identity to the configured agent name
            // with ordinal, case-sensitive equality. It returns the first match, or null when no
            // agent has that name.
            var list = GetTransportAgents();
            if (list == null)
            {
                return null;
            }

            return list.FirstOrDefault(ta => ta.Identity == AgentConfig.EXCHANGE_AGENT_NAME);
        }

        /// <summary>
        /// Get list of all transport agents.
        /// </summary>
        /// <returns>List of transport agents.</returns>
        public virtual TransportAgent[] GetTransportAgents()
        {
            ExchangeLog.LogStart("GetTransportAgents");
            // Each agent returned by Get-TransportAgent is reduced to its identity, enabled flag
            // and priority. Identity defaults to "" when it is absent.
            List<TransportAgent> rslt = new List<TransportAgent>();
            Runspace runSpace = null;
            try
            {
                runSpace = OpenRunspace();
                Command cmd = new Command("Get-TransportAgent");

                Collection<PSObject> items = ExecuteShellCommand(runSpace, cmd);
                // A null result from the shell leaves the list empty, so the method returns an
                // empty array rather than null.
                if (items != null)
                {
                    foreach (PSObject item in items)
                    {
                        rslt.Add(
                            new TransportAgent()
                            {
                                Identity = item.GetString("Identity", ""),
                                Enabled = item.GetBool("Enabled"),
                                Priority = item.GetInt("Priority")
                            }
                        );
                    }
                }
            }
            catch (Exception e)
            {
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("GetTransportAgents");
            return rslt.ToArray();
        }

        /// <summary>
        /// Copy SBR dll to Transport Agents folder.
        /// </summary>
        public virtual void CopySbrDll()
        {
            // targetPath stays empty until the destination is computed. The catch uses this to add
            // the permissions hint only for failures that happened after the source files were
            // found.
            var targetPath = "";
            try
            {
                ExchangeLog.LogStart("CopySbrDll");

                ExchangeLog.LogInfo("CopySbrDll Get source");
                // The source is resolved under the web application's physical root, in
                // bin\Providers\SbrAgent. Plain concatenation relies on that root path ending with
                // a separator.
                var sourceDllPath = HttpRuntime.AppDomainAppPath + "bin\\Providers\\SbrAgent" + "\\" + AgentConfig.EXCHANGE_AGENT_DLL_NAME;
                var sourceConfigPath = sourceDllPath + ".config";
                // Both the dll and its .config must exist before anything at the destination is
                // touched. The dll is checked first, so when both are missing only the dll is
                // reported.
                if (!File.Exists(sourceDllPath))
                {
                    throw new FileNotFoundException("Can't find the source of sbr dll: " + sourceDllPath);
                }
                else if (!File.Exists(sourceConfigPath))
                {
                    throw new FileNotFoundException("Can't find the source of sbr config: " + sourceConfigPath);
                }

                ExchangeLog.LogInfo("CopySbrDll Get target");
                // ExchangeInstallPath is read from machine-level environment variables and joined
                // by plain concatenation, so it must end with a separator. A missing variable is
                // null, which concatenates as empty and leaves a relative path.
                targetPath = Environment.GetEnvironmentVariable("ExchangeInstallPath", EnvironmentVariableTarget.Machine) + "TransportRoles\\agents\\" + AgentConfig.EXCHANGE_AGENT_FOLDER_NAME;
                var targetDllPath = targetPath + "\\" + AgentConfig.EXCHANGE_AGENT_DLL_NAME;
                var targetConfigPath = targetDllPath + ".config";

                ExchangeLog.LogInfo("CopySbrDll check target directory");
                if (!Directory.Exists(targetPath))
                {
                    ExchangeLog.LogInfo("Create directory '" + targetPath + "'");
                    Directory.CreateDirectory(targetPath);
                }

                ExchangeLog.LogInfo("CopySbrDll copy sbr dll");
                // Both copies overwrite existing files. A dll still loaded by a running process
                // can make the copy fail, which is the case the permissions hint in the catch
                // points at.
                File.Copy(sourceDllPath, targetDllPath, true);
                ExchangeLog.LogInfo("CopySbrDll copy sbr config");
                File.Copy(sourceConfigPath, targetConfigPath, true);
            }
            catch (Exception ex)
            {
                // The hint is added only when targetPath was set, because a failure before that
                // point is a missing-source problem, not a permissions one.
                var message = "";
                if (!string.IsNullOrEmpty(targetPath))
                {
                    message = "Please give permissions to '" + targetPath + "' for Server App Pool user. If it is ok, the dll that inside this path could be locked, please run iisreset to release the access.";
                }

                ExchangeLog.LogError("CopySbrDll error. " + message, ex);
                throw ex;
            }
            finally
            {
                ExchangeLog.LogEnd("CopySbrDll");
            }
        }

        /// <summary>
        /// Edit SBR agent config in Exchange to correct values.
        /// </summary>
        /// <param name="esUrl">ES URL. The WS method can be added after slash.</param>
        /// <param name="apiKey">Api Key of Exchange Server.</param>
        /// <param name="logLevel">Log Level.</param>
        /// <param name="refreshInterval">Refresh interval in seconds.</param>
        public virtual void EditSbrConfig(string esUrl, string apiKey, int logLevel, int refreshInterval)
        {
            var targetPath = "";
            try
            {
                ExchangeLog.LogStart("EditSbrConfig");

                ExchangeLog.LogInfo("EditSbrConfig Get target");
                // This target folder and file name must match what CopySbrDll wrote. The config
                // edited here is the copy in the Exchange agents folder, not the source in the web
                // application.
                targetPath = Environment.GetEnvironmentVariable("ExchangeInstallPath", EnvironmentVariableTarget.Machine) + "TransportRoles\\agents\\" + AgentConfig.EXCHANGE_AGENT_FOLDER_NAME;
                var configPath = targetPath + "\\" + AgentConfig.EXCHANGE_AGENT_DLL_NAME + ".config";

                ExchangeLog.LogInfo("EditSbrConfig check target directory");
                // The config must already be deployed, so CopySbrDll has to run first. targetPath
                // is cleared before throwing so the catch leaves out the permissions hint, which
                // would mislead for a missing file.
                if (!File.Exists(configPath))
                {
                    targetPath = "";
                    throw new Exception("ConfigPath '" + configPath + "' was not found.");
                }

                ExchangeLog.LogInfo("EditSbrConfig edit app config");
                // The config is loaded from the deployed path, its fields are overwritten in
                // memory, and nothing reaches disk until Save is called at the end.
                AgentConfig config = new AgentConfig(configPath);

                config.EsUrl = esUrl;
                config.ApiKey = apiKey;
                // The integer is cast straight to the LogLevel enum. C# accepts any int in such a
                // cast, so values outside the defined members are stored unchanged.
                config.LogLevel = (LogLevel)logLevel;
                config.RefreshInterval = refreshInterval;

                // The server URL comes from the current HTTP request rather than from a parameter.
                // This method therefore only works while handling a web request.
                config.ServerUrl = GetRequestUrl();
                ExchangeLog.LogInfo("EditSbrConfig config.ServerUrl = " + config.ServerUrl);

                config.Save();
            }
            catch (Exception ex)
            {
                var message = "";
                if (!string.IsNullOrEmpty(targetPath))
                {
                    message = "Please give permissions to '" + targetPath + "' for Server App Pool user. If it is ok, the dll that inside this path could be locked, please run iisreset to release the access.";
                }

                ExchangeLog.LogError("EditSbrConfig error. " + message, ex);
                throw ex;
            }
            finally
            {
                ExchangeLog.LogEnd("EditSbrConfig");
            }
        }

        /// <summary>
        /// Get url from request
        /// </summary>
        /// <returns>Url</returns>
        private static string GetRequestUrl()
        {
            return HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath?.TrimEnd('/') + "/";
        }

        /// <summary>
        /// Install transport agent.
        /// </summary>
        public virtual void InstallTransportAgent()
        {
            ExchangeLog.LogStart("InstallTransportAgent");
            Runspace runSpace = null;

            try
            {
                ExchangeLog.LogWarning("Please skip. The message was added to make sure the log source is created.");

                runSpace = OpenRunspace();
                ExchangeLog.LogInfo("InstallTransportAgent Get target dll path");
                // The assembly path points at the file CopySbrDll placed in the agents folder, so
                // the copy must finish before installation.
                var targetPath = Environment.GetEnvironmentVariable("ExchangeInstallPath", EnvironmentVariableTarget.Machine) + "TransportRoles\\agents\\" + AgentConfig.EXCHANGE_AGENT_FOLDER_NAME + "\\" + AgentConfig.EXCHANGE_AGENT_DLL_NAME;
                ExchangeLog.LogInfo("InstallTransportAgent install");
                Command cmd = new Command("Install-TransportAgent");
                // The registered name is the same constant that GetSbrTransportAgent and the
                // enable, disable and uninstall cmdlets use to find this agent.
                cmd.Parameters.Add("Name", AgentConfig.EXCHANGE_AGENT_NAME);
                cmd.Parameters.Add("TransportAgentFactory", AgentConfig.FACTORY_CLASS);
                cmd.Parameters.Add("AssemblyPath", targetPath);
                // Every agent cmdlet in this file targets the Hub transport service, so all of
                // them act on the same agent registration.
                cmd.Parameters.Add("TransportService", "Hub");
                ExecuteShellCommand(runSpace, cmd);
            }
            catch (Exception e)
            {
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("InstallTransportAgent");
        }

        /// <summary>
        /// Uninstall transport agent.
        /// </summary>
        public virtual void UninstallTransportAgent()
        {
            ExchangeLog.LogStart("UninstallTransportAgent");
            Runspace runSpace = null;

            try
            {
                runSpace = OpenRunspace();
                Command cmd = new Command("Uninstall-TransportAgent");
                // The agent is removed by its registered name. Confirm false keeps the cmdlet from
                // waiting for an interactive answer.
                cmd.Parameters.Add("Identity", AgentConfig.EXCHANGE_AGENT_NAME);
                cmd.Parameters.Add("TransportService", "Hub");
                cmd.Parameters.Add("Confirm", false);
                ExecuteShellCommand(runSpace, cmd);
            }
            catch (Exception e)
            {
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("UninstallTransportAgent");
        }

        /// <summary>
        /// Enable transport agent.
        /// </summary>
        public virtual void EnableTransportAgent()
        {
            ExchangeLog.LogStart("EnableTransportAgent");
            Runspace runSpace = null;

            try
            {
                runSpace = OpenRunspace();
                Command cmd = new Command("Enable-TransportAgent");
                // Enable-TransportAgent is sent without a Confirm parameter, unlike the disable
                // and uninstall commands.
                cmd.Parameters.Add("Identity", AgentConfig.EXCHANGE_AGENT_NAME);
                cmd.Parameters.Add("TransportService", "Hub");
                ExecuteShellCommand(runSpace, cmd);
            }
            catch (Exception e)
            {
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("EnableTransportAgent");
        }

        /// <summary>
        /// Disable transport agent.
        /// </summary>
        public virtual void DisableTransportAgent()
        {
            ExchangeLog.LogStart("DisableTransportAgent");
            Runspace runSpace = null;

            try
            {
                runSpace = OpenRunspace();
                Command cmd = new Command("Disable-TransportAgent");
                cmd.Parameters.Add("Identity", AgentConfig.EXCHANGE_AGENT_NAME);
                cmd.Parameters.Add("TransportService", "Hub");
                // Confirm false keeps the cmdlet from waiting for an interactive answer in the
                // runspace.
                cmd.Parameters.Add("Confirm", false);
                ExecuteShellCommand(runSpace, cmd);
            }
            catch (Exception e)
            {
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("DisableTransportAgent");
        }

        /// <summary>
        /// Restart Exchange Transport
        /// </summary>
        public virtual void RestartExchangeTransport()
        {
            ExchangeLog.LogStart("RestartExchangeTransport");
            Runspace runSpace = null;

            try
            {
                runSpace = OpenRunspace();

                // Restart-Service stops and starts the Exchange transport service. A restart is
                // how the transport service picks up agent changes such as a new assembly, a
                // changed config, or an install, enable or disable.
                Command exchangeTransportCrashCmd = new Command("Restart-Service");
                exchangeTransportCrashCmd.Parameters.Add("Name", "MSExchangeTransport");
                // The restart runs through the same runspace helper as the Exchange cmdlets, with
                // an extra false argument that the other calls in this file leave out.
                ExecuteShellCommand(runSpace, exchangeTransportCrashCmd, false);
            }
            catch (Exception e)
            {
                ExchangeLog.LogError(e);
                throw;
            }
            finally
            {
                CloseRunspace(runSpace);
            }
            ExchangeLog.LogEnd("RestartExchangeTransport");
        }

        #endregion
    }
}
