/*
 * Manages Exchange dynamic distribution groups by running Exchange PowerShell cmdlets and mapping
 * their results to and from the provider's model objects. Most methods open a runspace, build a
 * Get-, Set- or Remove-DynamicDistributionGroup command, run it through ExecuteShellCommand and
 * close the runspace in a finally block, so each call is self-contained and shares no state. Read
 * methods copy PSObject properties onto model objects; write methods turn model account lists back
 * into arrays of account names. Multi-valued filter properties travel as single strings joined
 * with line breaks, produced by GetMultiValuedProperty and split again by
 * BuildMultiValuedParameter. Most failures are logged and reported as false, null or an empty
 * string; GetSbrAddresses rethrows, and the mailtip update rethrows only its length error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Providers.Common;
using Microsoft.Exchange.Data;
using TalleRex.SbrAgent;
using System.Text;

namespace TalleRex.Providers.HostedSolution
{
    public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
    {
        /// <summary>
        /// Returns the address spaces of enabled send connectors that end with the agent's domain
        /// suffix, taken from every connector in turn, so an address listed on two connectors
        /// appears twice. Unlike the group methods below, any exception is logged and rethrown.
        /// </summary>
        public virtual string[] GetSbrAddresses()
        {
            ExchangeLog.LogStart("GetSendConnectorsAddresses");
            List<string> addresses = new List<string>();
            Runspace runspace = null;
            try
            {
                var x = GetSendConnectors();
                foreach (var item in x)
                {
                    // Disabled connectors and connectors with no address spaces are skipped and
                    // noted in the log, so they never contribute addresses.
                    if (item.Enabled == false)
                    {
                        ExchangeLog.LogInfo("SendConnector " + item.DisplayName + " is disabled");
                        continue;
                    }
                    if (item.AddressSpaces.Any() == false)
                    {
                        ExchangeLog.LogInfo("AddressSpaces is empty for SendConnector: " + item.DisplayName + ".");
                        continue;
                    }

                    // Each entry is lowercased and null entries are dropped before the
                    // case-sensitive EndsWith test, so only a lowercase suffix can ever match. For
                    // example, an entry "Relay.Example.COM" is compared as "relay.example.com".
                    var connectorSbrAddresses = item.AddressSpaces.Select(a => a?.ToLower()).Where(a => a != null).ToArray().Where(a => a.EndsWith(SbrAgent.Config.AgentConfig.DOMAIN_SUFFIX)).ToArray();
                    ExchangeLog.LogInfo(
                        $"SendConnector {item.DisplayName} has {connectorSbrAddresses.Count()} sbr addresses.");
                    addresses.AddRange(connectorSbrAddresses);
                }
            }
							catch (Exception ex)
            {
                // Rethrowing hands the failure to the caller, so LogEnd below is written only on
                // success.
                ExchangeLog.LogError(ex);
                throw;
            }
            finally
            {
                CloseRunspace(runspace);
            }
            ExchangeLog.LogEnd("GetSendConnectorsAddresses");
            return addresses.ToArray();
        }

        /// <summary>
        /// Convert string to multivalued array
        /// </summary>
        /// <param name="str">Input string</param>
        /// <param name="linebreak">linebrake - true or comma false</param>
        /// <returns>Multivalued array</returns>
        private string[] BuildMultiValuedParameter(string str, bool linebreak = true)
        {
            try
            {
                // Null or empty input yields an empty array. In line-break mode the split is on
                // '\r' alone, and the '\n' left at the start of each following piece is removed by
                // Trim. Trace: "Sales\r\n Sales \r\n\r\nHR" splits to "Sales", "\n Sales ", "\n",
                // "HR"; trimming gives "Sales", "Sales", "", "HR"; dropping empties and Distinct
                // gives ["Sales", "HR"]. In comma mode "a, b,,a" gives ["a", "b"]. Distinct
                // compares case-sensitively, so "hr" and "HR" both survive.
                return string.IsNullOrEmpty(str)
                    ? new string[] { }
                    : str.Split(linebreak ? new[] { '\r' } : new[] { ',' }).Select(o => o.Trim()).Where(o => !string.IsNullOrEmpty(o))
                        .Distinct()
                        .ToArray();
            }
            catch (Exception ex)
            {
                // Any exception is logged with the input value and turned into an empty array, so
                // callers never see an exception from this method.
                ExchangeLog.LogError("Error on function 'BuildMultiValuedParameter'. Value:'" + str + "'", ex);
            }
            return new string[] { };
        }

        /// <summary>
        /// Get multivalued property as string
        /// </summary>
        /// <param name="item">PowerShell Object</param>
        /// <param name="propName">Property name</param>
        /// <param name="linebreak">linebrake - true or comma false</param>
        /// <returns>Input string</returns>
        private string GetMultiValuedProperty(PSObject item, string propName, bool linebreak = true)
        {
            try
            {
                // Yields null when the object has no property of that name or GetProperty returns
                // null. Otherwise the values are joined with "\r\n" (or ", "), which are the
                // separators BuildMultiValuedParameter splits on, so the string round-trips.
                // Values ["Sales", "HR"] become "Sales\r\nHR".
                return item.Properties.Any(o => o.Name == propName) && item.GetProperty(propName) != null
                    ? string.Join(linebreak ? "\r\n" : ", ", item.GetProperty<MultiValuedProperty<string>>(propName).ToArray().Cast<string>())
                    : null;
            }
            catch (Exception ex)
            {
                // A failure while reading or casting the property is logged and yields null, so
                // the caller cannot tell it apart from an absent property.
                ExchangeLog.LogError("Error on function 'BuildMultiValuedParameter'. Property Name:'" + propName + "'", ex);
            }
            return null;
        }

        /// <summary>
        /// Add multivalues parameter to powershell
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="parameterName">Name of parameter</param>
        /// <param name="multiValuedParameterValue">Input string</param>
        /// <param name="passNullInCaseValueNotExist">if input string is null or empty, null parameter is passed</param>
        private void AddMultiValuedParameter(Command cmd, string parameterName, string multiValuedParameterValue, bool passNullInCaseValueNotExist = false)
        {
            try
            {
                // The value is always split in line-break mode, matching the "\r\n" joining that
                // GetMultiValuedProperty uses by default.
                var multivaluedparameters = BuildMultiValuedParameter(multiValuedParameterValue, true);
                if (multivaluedparameters.Length > 0)
                {
                    cmd.Parameters.Add(parameterName, multivaluedparameters);
                }
                else
                {
                    // When nothing usable remains after splitting, for example null, "" or only
                    // blank lines, the parameter is still added with a null value, so the command
                    // always carries the parameter.
                    cmd.Parameters.Add(parameterName, null);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the command then goes on without this
                // parameter.
                ExchangeLog.LogError("Error on function 'AddMultiValuedParameter'. Parameter Name:'" + parameterName + "'", ex);
            }
        }

        #region DDG  
        /// <summary>
        /// Reports whether Get-Recipient returns at least one object for the identity. Every
        /// exception is swallowed and reported as false, so an error while running the command
        /// looks the same as a missing recipient.
        /// </summary>
        public virtual bool CheckRecipientExist(string identity)
        {
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();

                var cmd = new Command("Get-Recipient");
                cmd.Parameters.Add("Identity", identity);
                var objs = ExecuteShellCommand(runspace, cmd);
                return objs != null && objs.Count > 0;
            }
            catch
            {
            }
            finally
            {
                CloseRunspace(runspace);
            }
            return false;
        }

        /// <summary>
        /// Lists the groups under the organization's unit, or the one matching identity when it is
        /// given. Groups that fail to parse are skipped, and an outer failure returns whatever was
        /// parsed before it.
        /// </summary>
        public virtual ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups(string organizationId, string organizationDistinguishedName, string identity = null)
        {
            ExchangeLog.LogStart("Get Exchange Dynamic Distribution Groups. Organization id:'" + organizationId + "'");
            List<ExchangeDynamicDistributionGroup> ddgs = new List<ExchangeDynamicDistributionGroup>();
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();

                Command cmd = new Command("Get-DynamicDistributionGroup");
                // Without an identity, the Get command returns every group in the unit.
                if (!string.IsNullOrEmpty(identity))
                {
                    cmd.Parameters.Add("Identity", identity);
                }
                // The organization's distinguished name is converted to canonical form before
                // being passed as OrganizationalUnit.
                string ouCanonicalName = ConvertADPathToCanonicalName(organizationDistinguishedName);
                cmd.Parameters.Add("OrganizationalUnit", ouCanonicalName);
                Collection<PSObject> objs = ExecuteShellCommand(runspace, cmd);
                if (objs != null)
                {
                    // Both this generated name and each group's Name are uppercased, so the
                    // comparison ignores case. A group whose name matches the one built for the
                    // organization is left out of the result.
                    string ddgName = ExchangeTransportRuleHelper.BuildDynamicDistributionGroupName(organizationId).ToUpper();
                    foreach (PSObject obj in objs)
                    {
                        // This per-group try lets one malformed object be logged and skipped while
                        // the rest of the list is still returned.
                        try
                        {
                            if (obj.GetString("Name", "").ToUpper() == ddgName)
                            {
                                continue;
                            }
                            ExchangeDynamicDistributionGroup ddg = new ExchangeDynamicDistributionGroup();
                            ddg.Id = obj.GetGuid("Guid");
                            // Missing string properties become "" rather than null, because every
                            // GetString call here passes "" as the fallback.
                            ddg.Identity = obj.GetString("Identity", "");
                            ddg.Name = obj.GetString("Name", "");
                            ddg.DisplayName = obj.GetString("DisplayName", "");
                            ddg.Alias = obj.GetString("Alias", "");
                            ddg.PrimaryEmailAddress = obj.GetString("PrimarySmtpAddress", "");
                            ddg.Notes = obj.GetString("Notes", "");
                            ddg.ManagedBy = obj.GetString("ManagedBy", "");
                            ddg.IncludedRecipients = obj.GetString("IncludedRecipients", "");
                            ddg.HiddenFromAddressListsEnabled = obj.GetBool("HiddenFromAddressListsEnabled");
                            // Conditional filters are stored as "\r\n"-joined strings, and as null
                            // when the property is absent, ready to be split again on save.
                            ddg.ConditionalStateOrProvince = GetMultiValuedProperty(obj, "ConditionalStateOrProvince");
                            ddg.ConditionalCompany = GetMultiValuedProperty(obj, "ConditionalCompany");
                            ddg.ConditionalDepartment = GetMultiValuedProperty(obj, "ConditionalDepartment");
                            ddg.ConditionalCustomAttribute1 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute1");
                            ddg.ConditionalCustomAttribute2 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute2");
                            ddg.ConditionalCustomAttribute3 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute3");
                            ddg.ConditionalCustomAttribute4 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute4");
                            ddg.ConditionalCustomAttribute5 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute5");
                            ddg.ConditionalCustomAttribute6 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute6");
                            ddg.ConditionalCustomAttribute7 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute7");
                            ddg.ConditionalCustomAttribute8 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute8");
                            ddg.ConditionalCustomAttribute9 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute9");
                            ddg.ConditionalCustomAttribute10 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute10");
                            ddg.ConditionalCustomAttribute11 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute11");
                            ddg.ConditionalCustomAttribute12 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute12");
                            ddg.ConditionalCustomAttribute13 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute13");
                            ddg.ConditionalCustomAttribute14 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute14");
                            ddg.ConditionalCustomAttribute15 = GetMultiValuedProperty(obj, "ConditionalCustomAttribute15");
                            ddgs.Add(ddg);
                        }
                        catch (Exception ex)
                        {
                            ExchangeLog.LogError("GetDynamicDistributionGroups. Error on parsing dynamic distibution group. Organization id:'" + organizationId + "'. Message:'" + ex.ToString() + "'", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Because ddgs is returned after this catch, a failure partway through still
                // returns the groups already added, and a failure before the command ran returns
                // an empty array.
                ExchangeLog.LogError("GetDynamicDistributionGroups. Error on parsing dynamic distibution groups. Organization id:'" + organizationId + "'. Message:'" + ex.ToString() + "'", ex);
            }
            finally
            {
                CloseRunspace(runspace);
                // LogEnd is in finally, so the end entry is written on every path, including after
                // errors.
                ExchangeLog.LogEnd("Get Exchange Dynamic Distribution Groups. Organization id:'" + organizationId + "'");
            }
            return ddgs.ToArray();
        }

        /// <summary>
        /// Creates the group and returns its Guid as a string, or string.Empty when no object comes
        /// back or any step fails.
        /// </summary>
        public virtual string CreateDynamicDistributionGroup(string organizationId, string organizationDistinguishedName, ExchangeDynamicDistributionGroup group)
        {
            ExchangeLog.LogStart("Create Exchange Dynamic Distribution Groups. Organization id:'" + organizationId + "'");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                // The builder is shared with UpdateDynamicDistributionGroup; the flag is false
                // here and true there.
                Command cmd = BuildDynamicDistributionGroupCreateUpdateCommand(organizationId, organizationDistinguishedName, group, false);
                // Only the first returned object is read. When there is none, the method returns
                // before the additional parameters are applied.
                PSObject obj = ExecuteShellCommand(runspace, cmd).FirstOrDefault();
                if (obj == null)
                {
                    return string.Empty;
                }
                string id = obj.GetString("Guid", "");
                // This second step runs after the group exists and uses its new id. If it throws,
                // the catch logs it and the method returns string.Empty even though the group was
                // created.
                AddAdditionalParametersOnCreationOfDynamicDistributionGroup(organizationId, id, group);
                return id;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("CreateDynamicDistributionGroup. Error on creatuin dynamic distibution group. Organization id:'" + organizationId + "'. Message:'" + ex.ToString() + "'", ex);
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Create Exchange Dynamic Distribution Groups. Organization id:'" + organizationId + "'");
            }
            return string.Empty;
        }

        public virtual bool UpdateDynamicDistributionGroup(string organizationId, string organizationDistinguishedName, ExchangeDynamicDistributionGroup group)
        {
            ExchangeLog.LogStart("Update Exchange Dynamic Distribution Groups. Organization id:'" + organizationId + "'");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                // True means only that the command ran without throwing. The returned collection
                // is not inspected.
                Command cmd = BuildDynamicDistributionGroupCreateUpdateCommand(organizationId, organizationDistinguishedName, group, true);
                ExecuteShellCommand(runspace, cmd);
                return true;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(ex);
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Update Exchange Dynamic Distribution Groups. Organization id:'" + organizationId + "'");
            }
            return false;
        }

        /// <summary>
        /// Removes the group by identity and returns true unless an exception is raised, which is
        /// logged and reported as false.
        /// </summary>
        public virtual bool RemoveDynamicDistributionGroup(string organizationId, string identity)
        {
            ExchangeLog.LogStart("Remove Dynamic Distribution Group. Organization id:'" + organizationId + "'");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Remove-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", identity);
                // Confirm set to false suppresses the cmdlet's confirmation prompt, which nothing
                // could answer in a non-interactive runspace.
                cmd.Parameters.Add("Confirm", false);
                ExecuteShellCommand(runspace, cmd);
                return true;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("RemoveDynamicDistributionGroup. Error on removing dynamic distibution group. Organization id:'" + organizationId + "'. Message:'" + ex.ToString() + "'", ex);
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Remove Dynamic Distribution Group. Organization id:'" + organizationId + "'");
            }
            return false;
        }

        public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(string identity)
        {
            ExchangeLog.LogStart("Get Exchange Dynamic Distribution Group MailTip");
            ExchangeDynamicDistributionGroupMailTip ddg = new ExchangeDynamicDistributionGroupMailTip();
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", identity);

                // When no group matches, null is returned directly; the finally block still closes
                // the runspace and logs the end.
                PSObject obj = ExecuteShellCommand(runspace, cmd).FirstOrDefault();
                if (obj == null)
                {
                    return null;
                }

                ddg.Id = obj.GetGuid("Guid");
                ddg.DisplayName = obj.GetString("DisplayName", "");
                ddg.MailTip = obj.GetString("MailTip", "");
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("GetDynamicDistributionGroupMailTip. Error on parsing dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
                // Setting ddg to null makes a failure look the same to the caller as a group that
                // was not found.
                ddg = null;
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Get Exchange Dynamic Distribution Group MailTip");
            }
            return ddg;
        }

        public bool UpdateDynamicDistributionGroupMailTip(ExchangeDynamicDistributionGroupMailTip group)
        {
            ExchangeLog.LogStart("Update Exchange Dynamic Distribution Group MailTip");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Set-DynamicDistributionGroup");

                cmd.Parameters.Add("Identity", group.Id.ToString());
                cmd.Parameters.Add("Confirm", false);
                cmd.Parameters.Add("MailTip", group.MailTip);
                // This overload reports non-terminating errors through err instead of throwing, so
                // they must be checked by hand.
                object[] err;
                ExecuteShellCommand(runspace, cmd, out err);
                if (err.Length > 0)
                {
                    foreach (object e in err)
                    {
                        // Only the mailtip length error is promoted to an exception, matched on
                        // lowercased text. Any other reported error is ignored and the method
                        // still returns true.
                        if (e.ToString().ToLower().Contains("a mailtip can't exceed 175 displayed characters"))
                        {
                            throw new Exception(e.ToString());
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("UpdateDynamicDistributionGroupMailTip. Error on updating dynamic distibution group mailtip. Message:'" + ex.ToString() + "'", ex);
                // In the catch, the length error is logged and then rethrown so the caller can
                // show it. Every other exception ends as a false result.
                if (ex.Message.ToLower().Contains("a mailtip can't exceed 175 displayed characters"))
                {
                    throw ex;
                }
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Update Exchange Dynamic Distribution Group MailTip");
            }
            return false;
        }

        public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(string identity)
        {
            ExchangeLog.LogStart("Get Exchange Dynamic Distribution Group DeliveryManagement");
            Runspace runspace = null;
            ExchangeDynamicDistributionGroupDeliveryManagement ddg = new ExchangeDynamicDistributionGroupDeliveryManagement();
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", identity);
                PSObject obj = ExecuteShellCommand(runspace, cmd).FirstOrDefault();
                if (obj == null)
                {
                    return null;
                }
                ddg.Id = obj.GetGuid("Guid");
                ddg.DisplayName = obj.GetString("DisplayName", "");
                // The same open runspace is passed to the account lookups, so they run before
                // finally closes it.
                ddg.AcceptAccounts = GetExchangeAccountsForDynamicDistributionGroup(runspace, obj, "AcceptMessagesOnlyFromSendersOrMembers").ToList();
                ddg.RejectAccounts = GetExchangeAccountsForDynamicDistributionGroup(runspace, obj, "RejectMessagesFromSendersOrMembers").ToList();
                ddg.RequireSenderAuthenticationEnabled = obj.GetBool("RequireSenderAuthenticationEnabled");
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("GetDynamicDistributionGroupDeliveryManagement. Error on parsing dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
                ddg = null;
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Get Exchange Dynamic Distribution Group DeliveryManagement");
            }
            return ddg;
        }

        public bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeDynamicDistributionGroupDeliveryManagement group)
        {
            ExchangeLog.LogStart("Update Exchange Dynamic Distribution Group DeliveryManagement");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Set-DynamicDistributionGroup");

                cmd.Parameters.Add("Identity", group.Id.ToString());
                cmd.Parameters.Add("Confirm", false);
                cmd.Parameters.Add("RequireSenderAuthenticationEnabled", group.RequireSenderAuthenticationEnabled);
                // Each account list is sent as an array of AccountName values, so an empty list
                // sends an empty array. A null list throws here, and that exception is caught and
                // reported as false.
                cmd.Parameters.Add("AcceptMessagesOnlyFromSendersOrMembers", group.AcceptAccounts.Select(x => x.AccountName).ToArray());
                cmd.Parameters.Add("RejectMessagesFromSendersOrMembers", group.RejectAccounts.Select(x => x.AccountName).ToArray());
                ExecuteShellCommand(runspace, cmd);
                return true;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("UpdateDynamicDistributionGroupDeliveryManagement. Error on updating dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Update Exchange Dynamic Distribution Group DeliveryManagement");
            }
            return false;
        }

        public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(string organizationId, string identity)
        {
            ExchangeLog.LogStart("Get Exchange Dynamic Distribution Group Delegation");
            ExchangeDynamicDistributionGroupDelegation ddg = new ExchangeDynamicDistributionGroupDelegation();
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", identity);
                PSObject obj = ExecuteShellCommand(runspace, cmd).FirstOrDefault();
                if (obj == null)
                {
                    return null;
                }
                ddg.Id = obj.GetGuid("Guid");
                ddg.DisplayName = obj.GetString("DisplayName", "");
                // The group's Name, not its Guid, is what the send-as lookup receives.
                string ddgName = obj.GetString("Name", "");
                ddg.SendOnBehalf = GetSendOnBehalfAccounts(runspace, obj).ToList();
                // Send-on-behalf accounts come from the group object itself, while send-as
                // accounts are looked up separately by organization and group name.
                ddg.SendAs = GetSendAsAccounts(runspace, organizationId, ddgName).ToList();
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("GetDynamicDistributionGroupDelegation. Error on parsing dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
                ddg = null;
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Get Exchange Dynamic Distribution Delegation");
            }
            return ddg;
        }

        public bool UpdateDynamicDistributionGroupDelegation(string organizationId, ExchangeDynamicDistributionGroupDelegation group)
        {
            ExchangeLog.LogStart("Update Exchange Dynamic Distribution Group Delegation");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                // The model carries only the Guid, so the group is read first to get the Name that
                // the send-as calls need. A missing group returns false before anything is
                // changed.
                Command ddgCmd = new Command("Get-DynamicDistributionGroup");
                ddgCmd.Parameters.Add("Identity", group.Id.ToString());
                PSObject ddgItem = ExecuteShellCommand(runspace, ddgCmd).FirstOrDefault();
                if (ddgItem == null)
                {
                    return false;
                }
                string ddgName = ddgItem.GetString("Name", "");
                // The current send-as holders are read and passed, together with the requested
                // account names, to SetSendAsPermissions.
                ExchangeAccount[] sendAsAccountsSource = GetSendAsAccounts(runspace, organizationId, ddgName);
                // Send-as changes are applied before Set-DynamicDistributionGroup runs, so if that
                // later command fails, these changes stay in place and the method still returns
                // false.
                SetSendAsPermissions(runspace, sendAsAccountsSource, ddgName, group.SendAs.Select(x => x.AccountName).ToArray());

                Command cmd = new Command("Set-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", group.Id.ToString());
                // GrantSendOnBehalfTo receives whatever SetSendOnBehalfAccounts returns for the
                // requested account names.
                cmd.Parameters.Add("GrantSendOnBehalfTo", SetSendOnBehalfAccounts(runspace, group.SendOnBehalf.Select(x => x.AccountName).ToArray()));
                cmd.Parameters.Add("Confirm", false);
                ExecuteShellCommand(runspace, cmd);
                return true;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("UpdateDynamicDistributionGroupDelegation. Error on updating dynamic distibution group mailtip. Message:'" + ex.ToString() + "'", ex);
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Update Exchange Dynamic Distribution Group Delegation");
            }
            return false;
        }

        public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(string identity)
        {
            ExchangeLog.LogStart("Get Exchange Dynamic Distribution Group MessageApproval");
            Runspace runspace = null;
            ExchangeDynamicDistributionGroupMessageApproval ddg = new ExchangeDynamicDistributionGroupMessageApproval();
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", identity);
                PSObject obj = ExecuteShellCommand(runspace, cmd).FirstOrDefault();
                if (obj == null)
                {
                    return null;
                }
                ddg.Id = obj.GetGuid("Guid");
                ddg.DisplayName = obj.GetString("DisplayName", "");
                // Moderators and bypass senders are kept as arrays here, while the
                // delivery-management getter converts its lists with ToList.
                ddg.ModeratedBy = GetExchangeAccountsForDynamicDistributionGroup(runspace, obj, "ModeratedBy");
                ddg.BypassModerationFromSendersOrMembers = GetExchangeAccountsForDynamicDistributionGroup(runspace, obj, "BypassModerationFromSendersOrMembers");
                ddg.ModerationEnabled = obj.GetBool("ModerationEnabled");
                // The default value of the flags type is passed to GetEnum as the fallback for
                // this property.
                ddg.SendModerationNotifications = obj.GetEnum("SendModerationNotifications", default(ExchangeDynamicDistributionGroupTransportModerationNotificationFlags));
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("GetDynamicDistributionGroupMessageApproval. Error on parsing dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
                ddg = null;
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Get Exchange Dynamic Distribution Group MessageApproval");
            }
            return ddg;
        }

        public bool UpdateDynamicDistributionGroupMessageApproval(ExchangeDynamicDistributionGroupMessageApproval group)
        {
            ExchangeLog.LogStart("Update Exchange Dynamic Distribution Group MessageApproval");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Set-DynamicDistributionGroup");
                cmd.Parameters.Add("Identity", group.Id.ToString());
                cmd.Parameters.Add("Confirm", false);
                cmd.Parameters.Add("ModerationEnabled", group.ModerationEnabled);
                // As with delivery management, a null account list throws here, and that exception
                // is caught and reported as false.
                cmd.Parameters.Add("ModeratedBy", group.ModeratedBy.Select(x => x.AccountName).ToArray());
                cmd.Parameters.Add("BypassModerationFromSendersOrMembers", group.BypassModerationFromSendersOrMembers.Select(x => x.AccountName).ToArray());
                // The notification setting is sent as the enum's ToString text rather than as the
                // enum value.
                cmd.Parameters.Add("SendModerationNotifications", group.SendModerationNotifications.ToString());
                ExecuteShellCommand(runspace, cmd);
                return true;
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("UpdateDynamicDistributionGroupMessageApproval. Error on updating dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("Update Exchange Dynamic Distribution Group MessageApproval");
            }
            return false;
        }

        #endregion
    }
}
