/*
 * Manages Exchange Online dynamic distribution groups by building PowerShell commands
 * (EoRunspaceCommand, EoRunspaceScript) and running them through the executor that
 * GetRunspaceExecutor returns for the given credentials. Returned PSObjects are then mapped onto
 * the group, mailtip, delivery-management and delegation models. Private helpers convert
 * multi-valued properties between line-separated text and string arrays, and parse byte-quantified
 * size text. Each public method pairs LogStart with LogEnd in a finally block. Exceptions raised
 * inside the try are logged and turned into a fallback result (partial array, empty string, false
 * or null). The one exception is a mailtip that breaks the length limit, which is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;


namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
	public abstract partial class ExchangeOnline: HostingServiceProviderBase, IExchangeOnlineServer
	{
		
		#region Private Methods

		 /// <summary>
		 /// Splits on '\r' or ',', trims, drops blanks and removes duplicates. With linebreak on,
		 /// "A\r\nB\r\n\r\nA" splits into "A", "\nB", "\n", "\nA". Trimming strips the '\n' left
		 /// over from each "\r\n", giving A, B, "", A, and the result is [A, B]. Null or empty
		 /// input yields an empty array, never null.
		 /// </summary>
		 private string[] BuildMultiValuedParameter(string str, bool linebreak = true)
		{
			if (!string.IsNullOrEmpty(str))
			{
				return str.Split(linebreak ? '\r' : ',')
					.Select(o => o.Trim())
					.Where(o => !string.IsNullOrEmpty(o))
					.Distinct().ToArray();
			}
			return new string[0];
		}

		 /// <summary>
		 /// Returns null when the property is missing or null. Otherwise it joins the ArrayList
		 /// items with "\r\n", the separator that BuildMultiValuedParameter splits back apart.
		 /// Inside GetExchangeOnlineDynamicDistributionGroups, an exception here drops only the
		 /// group being read.
		 /// </summary>
		 private string GetMultiValuedProperty(System.Management.Automation.PSObject item, string propName, bool linebreak = true)
		{
			if (!item.Properties.Any(o => o.Name == propName) || item.GetProperty(propName) == null) return null;
			return string.Join(linebreak ? "\r\n" : ", ", (item.GetProperty<System.Management.Automation.PSObject>(propName).BaseObject as System.Collections.ArrayList).Cast<string>());
		}

		 /// <summary>
		 /// Always adds the parameter. When the text has no non-blank entries, it is sent with a
		 /// null value rather than left off.
		 /// </summary>
		 private void AddMultiValuedParameter(EoRunspaceCommand cmd, string parameterName, string multiValuedParameterValue, bool passNullInCaseValueNotExist = false)
		{
			var data = BuildMultiValuedParameter(multiValuedParameterValue);
			if (data.Length > 0)
			{
				cmd.AddParameter(parameterName, data);
				return;
			}
			cmd.AddParameter(parameterName, null);
		}
    #region Mailbox

		/// <summary>
		/// Yields 0 when the member is missing, has a null value or fails to parse; a parse failure
		/// is logged. An "unlimited" value yields -1.
		/// </summary>
		private long ParseMailboxByteQuantifiedSizeProperty(System.Management.Automation.PSObject psObject,  string propName)
		{
			long result = 0;
			try
			{
				var item = psObject.Members.FirstOrDefault(x => x.Name == propName);
				if (item!=null && item.Value!=null) result = ParseByteQuanitifedSizePropertyValue(item != null ? item.Value : null);
			}
			catch (Exception ex)
			{
				Log.WriteError("Error on ParseMailboxByteQuantifiedSizeProperty. ",ex);
			}
			
			return result;
		}

		/// <summary>
		/// Same lookup as ParseMailboxByteQuantifiedSizeProperty, but a missing member or a failure
		/// yields null instead of 0, so callers can tell "unknown" from a real size.
		/// </summary>
		private long? ParseByteQuantifiedSizeProperty(System.Management.Automation.PSObject psObject, string propName)
		{

			long? result = null;
            try
            {
                var item = psObject.Members.FirstOrDefault(x => x.Name == propName);
                if (item != null && item.Value != null) result = ParseByteQuanitifedSizePropertyValue(item != null ? item.Value : null);
            }
            catch (Exception ex)
            {
                Log.WriteError("Error on ParseByteQuantifiedSizeProperty. ", ex);
                result = null;
            }
		    return result;
		}

		/// <summary>
		/// Takes the digits between the first '(' and the next space and drops the commas. For
		/// example, "1.5 GB (1,610,612,736 bytes)" gives "1,610,612,736", which becomes 1610612736.
		/// Text with no '(' throws IndexOutOfRangeException, and both callers catch and log it.
		/// </summary>
		private long ParseByteQuanitifedSizePropertyValue(object propValue)
		{
			var s = propValue.ToString().ToLower().Trim();
			if (s == "unlimited") return -1;
			return Convert.ToInt64(s.Split('(')[1].Split(' ')[0].Replace(",", ""));
		}

		#endregion

		#region DynamicDistributionGroups

		/// <summary>
		/// A null or empty identity runs the cmdlet without Identity, so every group is returned;
		/// otherwise only the matching group is returned.
		/// </summary>
		public ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(ExchangeOnlineCredentials credentials, string identity = null)
		{
			ExchangeOnlineLog.LogStart("Get ExchangeOnline Dynamic Distribution Groups");
			var ret = new List<ExchangeOnlineDynamicDistributionGroup>();
			var exec = GetRunspaceExecutor(credentials);
			try
			{
				var cmd = new EoRunspaceCommand("Get-DynamicDistributionGroup");
				if (!string.IsNullOrEmpty(identity)) cmd.AddParameter("Identity", identity);
				var result = exec.Execute(cmd);
				if (result != null)
				{
					foreach (var psObject in result)
					{
						// Mapping errors are caught per object, so one bad group is logged and
						// skipped while the rest are still returned.
						try
						{
							var distGroup = new ExchangeOnlineDynamicDistributionGroup();
							distGroup.Id = psObject.GetGuid("Guid");
							distGroup.Identity = psObject.GetString("Identity");
							distGroup.Name = psObject.GetString("Name");
							distGroup.DisplayName = psObject.GetString("DisplayName");
							distGroup.Alias = psObject.GetString("Alias");
							distGroup.PrimaryEmailAddress = psObject.GetString("PrimarySmtpAddress");
							distGroup.Notes = psObject.GetString("Notes");
							distGroup.ManagedBy = psObject.GetString("ManagedBy");
							// IncludedRecipients is read as a plain string, while the Conditional*
							// filters below are joined into line-separated text that the
							// create/update path can split back into arrays.
							distGroup.IncludedRecipients = psObject.GetString("IncludedRecipients");
							distGroup.HiddenFromAddressListsEnabled = psObject.GetBool("HiddenFromAddressListsEnabled");
							distGroup.ConditionalStateOrProvince = GetMultiValuedProperty(psObject, "ConditionalStateOrProvince");
							distGroup.ConditionalCompany = GetMultiValuedProperty(psObject, "ConditionalCompany");
							distGroup.ConditionalDepartment = GetMultiValuedProperty(psObject, "ConditionalDepartment");
							distGroup.ConditionalCustomAttribute1 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute1");
							distGroup.ConditionalCustomAttribute2 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute2");
							distGroup.ConditionalCustomAttribute3 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute3");
							distGroup.ConditionalCustomAttribute4 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute4");
							distGroup.ConditionalCustomAttribute5 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute5");
							distGroup.ConditionalCustomAttribute6 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute6");
							distGroup.ConditionalCustomAttribute7 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute7");
							distGroup.ConditionalCustomAttribute8 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute8");
							distGroup.ConditionalCustomAttribute9 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute9");
							distGroup.ConditionalCustomAttribute10 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute10");
							distGroup.ConditionalCustomAttribute11 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute11");
							distGroup.ConditionalCustomAttribute12 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute12");
							distGroup.ConditionalCustomAttribute13 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute13");
							distGroup.ConditionalCustomAttribute14 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute14");
							distGroup.ConditionalCustomAttribute15 = GetMultiValuedProperty(psObject, "ConditionalCustomAttribute15");

							ret.Add(distGroup);
						}
						catch (Exception ex)
						{
							ExchangeOnlineLog.LogError("GetExchangeOnlineDynamicDistributionGroups. Error on parsing dynamic distibution group. Message:'" + ex + "'", ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An execution failure is only logged, and the groups collected so far are still
				// returned. After such a failure, the caller gets an empty array.
				ExchangeOnlineLog.LogError("GetExchangeOnlineDynamicDistributionGroups. Error on parsing dynamic distibution groups. Message:'" + ex + "'", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Get ExchangeOnline Dynamic Distribution Groups");
			}

			return ret.ToArray();
		}

		/// <summary>
		/// Creation has two steps: the builder runs with false to make the new-group command, then
		/// extra settings are applied by using the Guid that Exchange returns.
		/// </summary>
		public string CreateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
		{
			ExchangeOnlineLog.LogStart("Create ExchangeOnline Dynamic Distribution Groups");
			try
			{
				var exec = GetRunspaceExecutor(credentials);

				var cmd = BuildDynamicDistributionGroupCreateUpdateCommand(group, false);

				var result = exec.Execute(cmd).FirstOrDefault();
				// No output object means no Guid to continue with, so the follow-up step is
				// skipped and an empty string signals failure.
				if (result == null) return string.Empty;

				var groupId =  result.GetString("Guid");

				// This needs the Guid of the group that was just created. A failure here is caught
				// below, so the method returns an empty string even though the group already
				// exists.
				AddAdditionalParametersOnCreationOfDynamicDistributionGroup(credentials, groupId, group);

				return groupId;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("CreateExchangeOnlineDynamicDistributionGroup. Error on creatuin dynamic distibution group. Message:'" + ex + "'", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Create ExchangeOnline Dynamic Distribution Groups");
			}

			return string.Empty;
		}

		public bool UpdateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
		{
			ExchangeOnlineLog.LogStart("Update ExchangeOnline Dynamic Distribution Groups");
			try
			{
				var exec = GetRunspaceExecutor(credentials);

				// Passing true makes the builder produce the update form of the command for the
				// group's existing identity.
				var cmd = BuildDynamicDistributionGroupCreateUpdateCommand(group, true);

				exec.Execute(cmd);

				// Success means only that Execute did not throw; the cmdlet output is not
				// examined.
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Update ExchangeOnline Dynamic Distribution Groups");
			}

			return false;
		}

		public bool RemoveExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
		{
			ExchangeOnlineLog.LogStart("Remove Dynamic Distribution Group");

			var exec = GetRunspaceExecutor(credentials);
			try
			{
				var cmd = new EoRunspaceCommand("Remove-DynamicDistributionGroup");
				cmd.AddParameter("Identity", identity);
				// Confirm=false suppresses PowerShell's confirmation prompt, which a
				// non-interactive runspace could not answer.
				cmd.AddParameter("Confirm", false);

				exec.Execute(cmd);

				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("RemoveExchangeOnlineDynamicDistributionGroup. Error on removing dynamic distibution group. Message:'" + ex + "'", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Remove Dynamic Distribution Group");
			}

			return false;
		}

		#endregion

		#region DynamicDistributionGroupMailTips

		public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, string identity)
		{
			ExchangeOnlineLog.LogStart("Get ExchangeOnline Dynamic Distribution Group MailTip");

			var group = new ExchangeOnlineDynamicDistributionGroupMailTip();
			var exec = GetRunspaceExecutor(credentials);
			try
			{
				var cmd = new EoRunspaceCommand("Get-DynamicDistributionGroup");
				cmd.AddParameter("Identity", identity);

				var result = exec.Execute(cmd).FirstOrDefault();
				// No matching group returns null directly. The finally block still writes the
				// LogEnd entry.
				if (result == null) return null;

				group.Id = result.GetGuid("Guid");

				group.DisplayName = result.GetString("DisplayName");
				group.MailTip = result.GetString("MailTip");
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("GetDynamicDistributionGroupMailTip. Error on parsing dynamic distibution group. Message:'" + ex + "'", ex);
				// Errors also yield null, so callers cannot tell "not found" from "failed".
				group = null;

			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Get ExchangeOnline Dynamic Distribution Group MailTip");
			}

			return group;
		}

		public bool UpdateDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group)
		{
			ExchangeOnlineLog.LogStart("Update ExchangeOnline Dynamic Distribution Group MailTip");

			var exec = GetRunspaceExecutor(credentials);
			try
			{
				var cmd = new EoRunspaceCommand("Set-DynamicDistributionGroup");

				// The group is targeted by its Guid, not by name or alias.
				cmd.AddParameter("Identity", group.Id.ToString());
				cmd.AddParameter("Confirm", false);  

				cmd.AddParameter("MailTip", group.MailTip);

				exec.Execute(cmd);

				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("UpdateDynamicDistributionGroupMailTip. Error on updating dynamic distibution group mailtip. Message:'" + ex + "'", ex);
			    // The mailtip-length error is rethrown so the caller can show its message. Every
			    // other failure is only logged and ends in false.
			    if (ex.Message.ToLower().Contains("a mailtip can't exceed 175 displayed characters")) throw ex;
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Update ExchangeOnline Dynamic Distribution Group MailTip");
			}
			return false; 
		}

		#endregion

		#region DynamicDistributionGroupDeliveryManagement

		public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, string identity)
		{
			ExchangeOnlineLog.LogStart("Get ExchangeOnline Dynamic Distribution Group DeliveryManagement");

			var executor = GetRunspaceExecutor(credentials);
			try
			{
				// The includer shares this executor, and the typed command uses it to fill
				// AcceptAccounts and RejectAccounts on the mapped result.
				var accountIncluder = new ExchangeOnlineAccountIncluder(executor);
				// The typed overload maps the first output object onto the model. Null comes back
				// when nothing matches or when an exception is logged.
				return executor.Execute<ExchangeOnlineDynamicDistributionGroupDeliveryManagement>(


						new EoRunspaceCommand<ExchangeOnlineDynamicDistributionGroupDeliveryManagement>("Get-DynamicDistributionGroup")
						.AddIdentity(identity)
						.IncludeProperty(x => x.AcceptAccounts, accountIncluder)
						.IncludeProperty(x => x.RejectAccounts, accountIncluder)

					).FirstOrDefault(); 
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("GetDynamicDistributionGroupDeliveryManagement. Error on parsing dynamic distibution group. Message:'" + ex + "'", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Get ExchangeOnline Dynamic Distribution Group DeliveryManagement");
			}

			return null;
		} 

		public bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
		{
			ExchangeOnlineLog.LogStart("Update ExchangeOnline Dynamic Distribution Group DeliveryManagement");

			var exec = GetRunspaceExecutor(credentials);
			try
			{

				// Accept and reject lists are sent as arrays of account Ids rather than account
				// objects. If either list is null, Select throws, and the method returns false.
				var cmd = new EoRunspaceCommand("Set-DynamicDistributionGroup")
					.AddIdentity(group.Id.ToString())
					.AddParameter<ExchangeOnlineDistributionGroupMailFlow, bool>(x => x.RequireSenderAuthenticationEnabled, group.RequireSenderAuthenticationEnabled)
					.AddParameter<ExchangeOnlineDistributionGroupMailFlow, List<ExchangeOnlineAccount>>(x => x.AcceptAccounts, group.AcceptAccounts.Select(x => x.Id).ToArray())
					.AddParameter<ExchangeOnlineDistributionGroupMailFlow, List<ExchangeOnlineAccount>>(x => x.RejectAccounts, group.RejectAccounts.Select(x => x.Id).ToArray())
					.AddParameter("Confirm", false);

				exec.Execute(cmd);

				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("UpdateDynamicDistributionGroupDeliveryManagement. Error on updating dynamic distibution group. Message:'" + ex + "'", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Update ExchangeOnline Dynamic Distribution Group DeliveryManagement");
			}
			return false;
		}

	    #endregion

		#region DynamicDistributionGroupDelegation

		public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, string identity)
		{
			ExchangeOnlineLog.LogStart("Get ExchangeOnline Dynamic Distribution Group Delegation");

			var group = new ExchangeOnlineDynamicDistributionGroupDelegation();
			var exec = GetRunspaceExecutor(credentials);
			try
			{
				var cmd = new EoRunspaceCommand("Get-DynamicDistributionGroup");
				cmd.AddParameter("Identity", identity);

				var result = exec.Execute(cmd).FirstOrDefault();
				// An unknown identity returns null before SendAs and SendOnBehalf are queried.
				if (result == null) return null;

				group.Id = result.GetGuid("Guid");

				group.DisplayName = result.GetString("DisplayName");

				// Send-as rights are resolved by a separate helper that reuses the same executor,
				// and so the same credentials and session.
				group.SendAs = GetDynamicDistributionGroupDelegationSendAs(exec, identity);

				// Reads only GrantSendOnBehalfTo from the group and runs Get-Recipient on that
				// result, so each delegate comes back as a recipient object mapped to
				// ExchangeOnlineAccount.
				var script = new EoRunspaceScript("Get-DynamicDistributionGroup")
					.AddIdentity(identity)
					.Select("GrantSendOnBehalfTo")
					.AddOnResultCommand("Get-Recipient");

				group.SendOnBehalf = exec.Execute<ExchangeOnlineAccount>(script).ToList();

			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("GetDynamicDistributionGroupDelegation. Error on parsing dynamic distibution group. Message:'" + ex + "'", ex);
				// A failure in any of the three queries discards the partly filled group and
				// returns null.
				group = null;

			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Get ExchangeOnline Dynamic Distribution Delegation");
			}

			return group;
		}

		#endregion 

		#endregion
	}
}
