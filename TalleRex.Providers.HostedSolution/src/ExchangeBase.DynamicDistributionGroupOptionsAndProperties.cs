/*
 * Reads and writes the email addresses of Exchange dynamic distribution groups, builds the create
 * and update cmdlet commands for such groups, reads a mailbox's size limit and usage, and converts
 * PowerShell property values into plain strings and numbers. Each public method opens a runspace,
 * runs Exchange cmdlets through ExecuteShellCommand and closes the runspace in its finally block.
 * Errors are logged rather than thrown, so failure shows up as a null result, a false result or a
 * partly filled object. The private helpers either return a Command for a caller to run, or turn
 * PowerShell property values into text or numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.Exchange.Data;
using TalleRex.Providers.Common;
using TalleRex.Core;

namespace TalleRex.Providers.HostedSolution
{
	public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
	{
		#region public methods

		///<Summary>
		/// Get Distribution group email options
		///</Summary>
		///<param name="identity">Active directory guid of the distribution group</param>
		///<returns>ExchangeDynamicDistributionGroupEmailOptions</returns>
		public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(String identity)
		{
			ExchangeLog.LogStart("Get Exchange Dynamic Distribution Group Email Options");
			ExchangeDynamicDistributionGroupEmailOptions group = new ExchangeDynamicDistributionGroupEmailOptions();
			Runspace runSpace = null;
			try
			{
				//Open the session
				runSpace = OpenRunspace();

				//Set the identity
				Command cmdGet = new Command("Get-DynamicDistributionGroup");
				cmdGet.Parameters.Add("Identity", identity);

				// FirstOrDefault yields null when the cmdlet returns nothing. The early return
				// below still passes through the finally block, so the end is logged and the
				// runspace is closed.
				PSObject dynamicGroup = ExecuteShellCommand(runSpace, cmdGet).FirstOrDefault();

				// check object
				if (dynamicGroup == null)
					return null;

				//Read the group information from the powershell object.
				group.Id = dynamicGroup.GetGuid("Guid");
				group.DisplayName =  dynamicGroup.GetString("DisplayName");
				string primarySmtpAddress = dynamicGroup.GetString("PrimarySmtpAddress");

				//Read ad secure address collection
				ProxyAddressCollection adSecuredProxyAddresses = (ProxyAddressCollection)GetPSObjectProperty(dynamicGroup, "EmailAddresses");

				//Cycle all group addresses
				List<ExchangeDynamicDistributionGroupEmail> adProxyAddresses = new List<ExchangeDynamicDistributionGroupEmail>();

				// A null EmailAddresses value makes this foreach throw, which lands in the catch
				// block and turns the whole result into null.
				foreach (ProxyAddress address in adSecuredProxyAddresses)
				{
					ExchangeDynamicDistributionGroupEmail adProxyAddress = new ExchangeDynamicDistributionGroupEmail();
					adProxyAddress.Email = address.AddressString.Replace("smtp:", "");
					adProxyAddress.Primary = String.Equals(adProxyAddress.Email, primarySmtpAddress, StringComparison.OrdinalIgnoreCase);
					adProxyAddresses.Add(adProxyAddress);
				}

				group.EmailAddresses = adProxyAddresses;
		
				return group;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("GetDynamicDistributionGroupEmailOptions. Error on parsing dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
				// Clearing the object here makes the final return hand back null instead of a
				// half-filled group.
				group = null;
			}
			finally
			{
				ExchangeLog.LogEnd("Get Exchange Dynamic Distribution Group Email Options");
				CloseRunspace(runSpace);
			}
			return group;
		}

		///<Summary>
		/// Update Dynamic distribution group email options
		///</Summary>
		///<param name="group">ExchangeDynamicDistributionGroupEmailOptions</param>
		///<returns>bool</returns>
		public bool UpdateDynamicDistributionGroupEmailOptions(ExchangeDynamicDistributionGroupEmailOptions group)
		{
			ExchangeLog.LogStart("Update Exchange Dynamic Distribution Group EmailOptions");
			Runspace runSpace = null;
			try
			{
				//Open the session
				runSpace = OpenRunspace();

				//Set the command
				Command cmd2 = new Command("Set-DynamicDistributionGroup");
				// The group is addressed by its Guid text, so the Id read by the get method must
				// be carried over unchanged.
				cmd2.Parameters.Add("Identity", group.Id.ToString());
				cmd2.Parameters.Add("Confirm", false);

				//Add addresses
				ProxyAddressCollection emailAddressesProxies = new ProxyAddressCollection();
				ProxyAddress adProxyAddress = null;

				// Each Email is run through ProxyAddress.Parse. A string it rejects throws before
				// any command runs, and the method then returns false with nothing changed. A null
				// EmailAddresses list also ends in the catch block.
				foreach (ExchangeDynamicDistributionGroupEmail emailAddress in group.EmailAddresses)
				{
					//Parse the address string
					adProxyAddress = ProxyAddress.Parse(emailAddress.Email);

					//Add to collection
					emailAddressesProxies.Add(adProxyAddress);
				}

				// Replace email address
				cmd2.Parameters.Add("EmailAddresses", emailAddressesProxies);

				//Execute the command
				ExecuteShellCommand(runSpace, cmd2);

				//Update the primary email address
				String primaryEmailAddress = group.EmailAddresses.Where(x => x.Primary).Select(x => x.Email).FirstOrDefault();

				// The primary address is set in a second command, after the address list has been
				// written. When several entries are flagged Primary, only the first in list order
				// is used. When none is flagged, the primary address is left as it is.
				if (primaryEmailAddress != null)
				{
					//Compile the command
					Command cmd3 = new Command("Set-DynamicDistributionGroup");
					cmd3.Parameters.Add("Identity", group.Id.ToString());
					cmd3.Parameters.Add("Confirm", false);
					cmd3.Parameters.Add("PrimarySmtpAddress", primaryEmailAddress);

					//Execute the command
					ExecuteShellCommand(runSpace, cmd3);
				}
			
				// True only when both commands ran without an exception. If the second command
				// fails, the address list from the first command stays applied and the method
				// still returns false.
				return true;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("UpdateDynamicDistributionGroupEmailOptions. Error on updating dynamic distibution group. Message:'" + ex.ToString() + "'", ex);
			}
			finally
			{
				ExchangeLog.LogEnd("Update Exchange Dynamic Distribution Group EmailOptions");
				CloseRunspace(runSpace);
			}
			return false;
		}

		/// <summary>
		/// Runs a follow-up Set-DynamicDistributionGroup for Notes, ManagedBy and
		/// HiddenFromAddressListsEnabled in its own runspace. Failures are only logged and are not
		/// passed back, so the caller cannot tell whether these values were stored. organizationId
		/// is used only in the log message.
		/// </summary>
		private void AddAdditionalParametersOnCreationOfDynamicDistributionGroup(string organizationId, string identity, ExchangeDynamicDistributionGroup group)
		{
			//New-DynamicDistributionGroup does not support all parameters for creation..
			Runspace runSpace = null;
			try
			{
				runSpace = OpenRunspace();

				//Update notes, managedby
				Command cmd = new Command("Set-DynamicDistributionGroup");
				cmd.Parameters.Add("Identity", identity);
				cmd.Parameters.Add("Notes", group.Notes);
				cmd.Parameters.Add("ManagedBy", group.ManagedBy);
				cmd.Parameters.Add("HiddenFromAddressListsEnabled", group.HiddenFromAddressListsEnabled);
				cmd.Parameters.Add("Confirm", false);

				ExecuteShellCommand(runSpace, cmd);
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("UpdateAdditionalParametersOnCreationOfDynamicDistributionGroup. Error on updating dynamic distibution group. Organization id:'" + organizationId + "'. Message:'" + ex.ToString() + "'", ex);
			}
			finally
			{
				CloseRunspace(runSpace);
			}
		}

		/// <summary>
		/// Returns one Command for both create and update without running it. Only the update form
		/// gets an Identity, taken from the group's Guid. The organization's distinguished name is
		/// converted once to a canonical name and used as RecipientContainer. On create, the same
		/// value is also used as OrganizationalUnit and the primary address is passed. On update,
		/// Notes, ManagedBy and the hidden flag go straight into the command.
		/// </summary>
		private Command BuildDynamicDistributionGroupCreateUpdateCommand(string organizationId, string organizationDistinguishedName, ExchangeDynamicDistributionGroup group, bool isUpdate)
		{
			//Compile command
			Command cmdCreate = new Command(isUpdate ? "Set-DynamicDistributionGroup" : "New-DynamicDistributionGroup");

			//Update command
			if (isUpdate)
				cmdCreate.Parameters.Add("Identity", group.Id.ToString());

			cmdCreate.Parameters.Add("Name", group.Name);
			cmdCreate.Parameters.Add("DisplayName", group.DisplayName);
			cmdCreate.Parameters.Add("Alias", group.Alias);
			cmdCreate.Parameters.Add("IncludedRecipients", group.IncludedRecipients);
			cmdCreate.Parameters.Add("Confirm", false);

			// add common parameters
			string recipientContainer = ConvertADPathToCanonicalName(organizationDistinguishedName);
			cmdCreate.Parameters.Add("RecipientContainer", recipientContainer);
			if(isUpdate)
			{
				cmdCreate.Parameters.Add("Notes", group.Notes);
				cmdCreate.Parameters.Add("ManagedBy", group.ManagedBy);
				cmdCreate.Parameters.Add("HiddenFromAddressListsEnabled", group.HiddenFromAddressListsEnabled);
			}
			else
			{
				cmdCreate.Parameters.Add("OrganizationalUnit", recipientContainer);
				cmdCreate.Parameters.Add("PrimarySmtpAddress", group.PrimaryEmailAddress);
			}

			// Conditions
			AddMultiValuedParameter(cmdCreate, "ConditionalStateOrProvince", group.ConditionalStateOrProvince, isUpdate);
			// The fifteen custom-attribute conditions all pass through AddMultiValuedParameter
			// together with isUpdate, so create and update handle every condition the same way.
			AddMultiValuedParameter(cmdCreate, "ConditionalCompany", group.ConditionalCompany, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalDepartment", group.ConditionalDepartment, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute1", group.ConditionalCustomAttribute1, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute2", group.ConditionalCustomAttribute2, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute3", group.ConditionalCustomAttribute3, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute4", group.ConditionalCustomAttribute4, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute5", group.ConditionalCustomAttribute5, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute6", group.ConditionalCustomAttribute6, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute7", group.ConditionalCustomAttribute7, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute8", group.ConditionalCustomAttribute8, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute9", group.ConditionalCustomAttribute9, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute10", group.ConditionalCustomAttribute10, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute11", group.ConditionalCustomAttribute11, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute12", group.ConditionalCustomAttribute12, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute13", group.ConditionalCustomAttribute13, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute14", group.ConditionalCustomAttribute14, isUpdate);
			AddMultiValuedParameter(cmdCreate, "ConditionalCustomAttribute15", group.ConditionalCustomAttribute15, isUpdate);
			return cmdCreate;
		}

		/// <summary>
		/// Resolves each value of a multi-valued property to an ExchangeAccount through
		/// GetExchangeAccount, using its ToString form. Values that resolve to null are dropped
		/// silently, so the list can be shorter than the property. The caller owns the runspace,
		/// and a null property makes the foreach throw.
		/// </summary>
		private List<ExchangeAccount> GetExchangeAccountsForDynamicDistributionGroup(Runspace runSpace, PSObject group, String propertyName)
		{
			var emailAccounts = new List<ExchangeAccount>();
			ExchangeAccount exchangeAccount = null;
			foreach (var email in (IList)GetPSObjectProperty(group, propertyName))
			{
				exchangeAccount = GetExchangeAccount(runSpace, email.ToString());

				if (exchangeAccount != null)
				{
					emailAccounts.Add(exchangeAccount);
				}
			}

			return emailAccounts;
		}

		///<Summary>
		/// Get exchange mailbox usage and limit only
		///</Summary>
		///<param name="mailboxName">Name of the mailbox</param>
		///<returns>ExchangeMailboxUsageLimitOnly</returns>
		public virtual ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(string mailboxName)
		{
			ExchangeLog.LogStart("Get Exchange Mailbox Usage And Limit Only");
			ExchangeMailboxUsageLimitOnly mailboxUsageAndLimit = new ExchangeMailboxUsageLimitOnly();
			Runspace runSpace = null;
			try
			{
				// The name is stored before anything that can fail, so even a failed call returns
				// an object that says which mailbox it is about.
				mailboxUsageAndLimit.MailboxName = mailboxName; //Store the name for future reference

				runSpace = OpenRunspace();
				//Retrieve the limit
				Command cmdLimit = new Command("Get-Mailbox");
				cmdLimit.Parameters.Add("Identity", mailboxName);
				// When the mailbox is not found, the limit keeps its default value. The usage
				// query below still runs.
				PSObject oLimit = ExecuteShellCommand(runSpace, cmdLimit).FirstOrDefault();

				//Check if limit is empty
				if (oLimit != null)
				{
					Int64? bytesLimit = ConvertUnlimitedToBytes(GetPSObjectProperty(oLimit, "ProhibitSendReceiveQuota"));
					// A null conversion result becomes 0 through GetValueOrDefault, so 0 can mean
					// either a zero limit or an unreadable one.
					mailboxUsageAndLimit.LimitSizeInBytes = bytesLimit.GetValueOrDefault();
				}

				//Retrieve the usage
				Command cmdUsage = new Command("Get-MailboxStatistics");
				cmdUsage.Parameters.Add("Identity", mailboxName);
				// The usage is fetched with a separate cmdlet. It is skipped entirely if the limit
				// query threw, because control jumps to the catch block.
				PSObject oUsage = ExecuteShellCommand(runSpace, cmdUsage).FirstOrDefault();

				//Check if usage is empty
				if (oUsage != null)
				{
					Int64? bytesUsage = ConvertUnlimitedToBytes(GetPSObjectProperty(oUsage, "TotalItemSize"));
					mailboxUsageAndLimit.UsageSizeInBytes = bytesUsage.GetValueOrDefault();
				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Get Exchange Mailbox Usage And Limit Only" + ".Message:'" + ex.ToString() + "'", ex);
			}
			finally
			{
				ExchangeLog.LogEnd("Get Exchange Mailbox Usage And Limit Only");
				CloseRunspace(runSpace);
			}
			// The object is returned on both success and failure. Callers cannot tell an error
			// from a size of 0 without looking at the log.
			return mailboxUsageAndLimit;
		}

		#endregion

		#region private methods

		/// <summary>
		/// With linebreak true the text is split on '\r', and Trim then removes the leftover '\n';
		/// otherwise it is split on ','. Blank items are dropped and duplicates are removed
		/// case-sensitively, keeping the first one. For example "a\r\n b\r\na" gives the words "a"
		/// and "b".
		/// </summary>
		private Word[] BuildWordArrayProperty(string str, bool linebreak = true)
		{
			try
			{
				if (String.IsNullOrWhiteSpace(str))
					return new Word[] { };

				return str.Split(linebreak ? '\r' : ',')
						.Select(o => o.Trim())
						.Where(o => !String.IsNullOrWhiteSpace(o))
						.Distinct()
						.Select(x => new Word(x)).ToArray();
			}
			catch (Exception exception)
			{
				ExchangeLog.LogError("Error on function 'BuildWordArrayProperty'. Value:'" + str + "'", exception);
			}
			return new Word[] { };
		}

		/// <summary>
		/// Does the reverse of BuildWordArrayProperty: Word values are joined with "\r\n" or ", ".
		/// The result is null when the property is missing or null, or when reading it fails.
		/// </summary>
		private string GetWordArrayProperty(PSObject item, string propName, bool linebreak = true)
		{
			try
			{
				// check property
				if (!item.Properties.Any(o => o.Name == propName) || item.GetProperty(propName) == null)
					return null;

				return String.Join(linebreak ? "\r\n" : ", ", item.GetProperty<Word[]>(propName).Select(x => x.Value).ToArray());

			}
			catch (Exception exception)
			{
				ExchangeLog.LogError("Error on function 'GetWordArrayProperty'. Property Name:'" + propName + "'", exception);
			}
			return null;
		}

		private string GetIpRangesProperty(PSObject item, string propName, bool linebreak = true)
		{
			try
			{
				// check property
				if (!item.Properties.Any(o => o.Name == propName) || item.GetProperty(propName) == null)
					return null;

				if (GetPSObjectProperty(item, propName) == null)
					return null;

				var str = new StringBuilder();
				MultiValuedProperty<IPRange> ranges = item.GetProperty<MultiValuedProperty<IPRange>>(propName);
				for (int i = 0; i < ranges.Count(); i++)
				{
					if (i > 0) str.Append(linebreak ? "\r\n" : ", ");

					switch (ranges[i].RangeFormat)
					{
						case IPRange.Format.LoHi:
							str.Append(String.Format("{0}-{1}", ranges[i].LowerBound, ranges[i].UpperBound));
							break;
						case IPRange.Format.CIDR:
							str.Append(String.Format("{0}/{1}", ranges[i].LowerBound, ranges[i].CIDRLength));
							break;
						case IPRange.Format.SingleAddress:
						default:
							str.Append(ranges[i].LowerBound);
							break;
					}
				}
				return str.ToString();
			}
			catch (Exception exception)
			{
				ExchangeLog.LogError("Error on function 'GetIpRangeProperty'. Property name:'" + propName + "'", exception);
			}
			return null;
		}

		/// <summary>
		/// Finds the member by exact name and parses its value. The result is null when the member
		/// is missing, when its value is null or when parsing throws; errors go to Log rather than
		/// ExchangeLog.
		/// </summary>
		private Int64? ParseByteQuantifiedSizeProperty(PSObject psObject, string propName)
		{
			Int64? retVal = null;
			try
			{
				PSMemberInfo psMemberInfo = psObject.Members.FirstOrDefault(x => x.Name == propName);
				if (psMemberInfo != null && psMemberInfo.Value != null)
					retVal = ParseByteQuanitifedSizePropertyValue(psMemberInfo != null ? psMemberInfo.Value : null);
			}
			catch (Exception exception)
			{
				Log.WriteError("Error on ParseByteQuantifiedSizeProperty. ", exception);
				retVal = null;
			}
			return retVal;
		}

		/// <summary>
		/// Expects text such as "2 GB (2,147,483,648 bytes)". After lowercasing and trimming,
		/// "unlimited" maps to -1. Otherwise the text after the first '(' is cut at the first space
		/// and its commas are removed, giving 2147483648. Text without a '(' throws
		/// IndexOutOfRangeException, which ParseByteQuantifiedSizeProperty catches.
		/// </summary>
		private Int64 ParseByteQuanitifedSizePropertyValue(object propValue)
		{
			string retVal = propValue.ToString().ToLower().Trim();
			//{"2 GB (2,147,483,648 bytes)"}
			if (retVal == "unlimited")
				return -1;
			else
				return Convert.ToInt64(retVal.Split('(')[1].Split(' ')[0].Replace(",", ""));
		}

		/// <summary>
		/// Returns the number inside an SclValue property as a nullable int. The result is null
		/// when the property is missing or null, or when the read fails, which is logged.
		/// </summary>
		private int? GetSclValueProperty(PSObject item, string propName)
		{
			try
			{
				// check property
				if (!item.Properties.Any(o => o.Name == propName) || item.GetProperty(propName) == null)
					return null;

				if (GetPSObjectProperty(item, propName) == null)
					return null;

				return item.GetProperty<SclValue>(propName).Value;
			}
			catch (Exception exception)
			{
				ExchangeLog.LogError("Error on function 'GetSclValueProperty'. Property Name:'" + propName + "'", exception);
			}
			return null;
		}
		#endregion
	}
}
