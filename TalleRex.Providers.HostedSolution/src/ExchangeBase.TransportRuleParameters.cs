/*
 * Runs Exchange transport-rule cmdlets through a PowerShell runspace, and converts transport-rule
 * properties between PowerShell output and the provider's own types. Each public method opens a
 * runspace, builds one cmdlet with Identity and Confirm=false, and runs it through
 * ExecuteShellCommand. Any returned errors are raised as one exception, which is logged and
 * reported as false, and the runspace is closed in finally on every path. The private helpers read
 * one named property from a PSObject and return an empty list or null when that property is
 * absent, null or unreadable. Two builders turn edited lists back into the string and Hashtable
 * shapes passed to cmdlets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Exchange.Data;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.HostedSolution
{
	public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
	{
		#region TransportRules

		/// <summary>
		/// Deletes the rule named by identity and returns true only when the cmdlet reports no
		/// errors; any failure, including runspace or cmdlet exceptions, is logged and turned into
		/// false instead of propagating.
		/// </summary>
		public bool RemoveTransportRule(string organizationId, string identity)
		{
			ExchangeLog.LogStart("Remove Transport Rule");

			var executor = OpenRunspace();

			try
			{
				// build command
				var cmd = new Command("Remove-TransportRule");

				cmd.Parameters.Add("Identity", identity);

				// Confirm=false stops PowerShell from prompting for confirmation, which a
				// non-interactive runspace could not answer.
				cmd.Parameters.Add("Confirm", false);

				// execute command
				object[] errors;

				var result = ExecuteShellCommand(executor, cmd, out errors);

				// Errors are joined with ". " and thrown, so the catch below logs them all as one
				// message and the caller sees only false.
				if (errors.Length > 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				return true;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError(ex);

				return false;
			}
			finally
			{
				// Runs on success, on a caught failure, and also before the early return, so the
				// runspace opened above is released on every path.
				CloseRunspace(executor);

				ExchangeLog.LogEnd("Remove Transport Rule");
			}
		}

		/// <summary>
		/// Same open, run, check-errors and close sequence as RemoveTransportRule, with
		/// Enable-TransportRule as the cmdlet.
		/// </summary>
		public bool EnableTransportRule(string organizationId, string identity)
		{
			ExchangeLog.LogStart("Enable Transport Rule");

			Runspace executor = OpenRunspace();

			try
			{
				// build command
				Command cmd = new Command("Enable-TransportRule");

				cmd.Parameters.Add("Identity", identity);

				cmd.Parameters.Add("Confirm", false);

				// execute command
				object[] errors;

				var result = ExecuteShellCommand(executor, cmd, out errors);

				if (errors.Length > 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				return true;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError(ex);

				return false;
			}
			finally
			{
				CloseRunspace(executor);

				ExchangeLog.LogEnd("Enable Transport Rule");
			}
		}
		/// <summary>
		/// Same sequence as RemoveTransportRule, with Disable-TransportRule as the cmdlet.
		/// </summary>
		public bool DisableTransportRule(string organizationId, string identity)
		{
			ExchangeLog.LogStart("Disable Transport Rule");

			var executor = OpenRunspace();

			try
			{
				// build command
				var cmd = new Command("Disable-TransportRule");

				cmd.Parameters.Add("Identity", identity);

				cmd.Parameters.Add("Confirm", false);

				// execute command
				object[] errors;

				var result = ExecuteShellCommand(executor, cmd, out errors);

				if (errors.Length > 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				return true;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError(ex);

				return false;
			}
			finally
			{
				CloseRunspace(executor);

				ExchangeLog.LogEnd("Disable Transport Rule");
			}
		}

		/// <summary>
		/// Uses Set-TransportRule with only Identity, Priority and Confirm, so the rule's other
		/// settings are not passed; priority goes to the cmdlet unchecked.
		/// </summary>
		public bool UpdateTransportRulePriority(string organizationId, string identity, int priority)
		{
			ExchangeLog.LogStart("Update Transport Rule Priority");

			var executor = OpenRunspace();

			try
			{
				// build command
				var cmd = new Command("Set-TransportRule");

				cmd.Parameters.Add("Identity", identity);

				cmd.Parameters.Add("Priority", priority);

				cmd.Parameters.Add("Confirm", false);

				// execute command
				object[] errors;

				var result = ExecuteShellCommand(executor, cmd, out errors);

				if (errors.Length > 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				return true;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError(ex);

				return false;
			}
			finally
			{
				CloseRunspace(executor);

				ExchangeLog.LogEnd("Update Transport Rule Priority");
			}
		}

		/// <summary>
		/// Converts each element of an array-valued property to its string form. A missing or null
		/// property yields an empty list, and a value that is not an Array makes the cast throw,
		/// which is logged and also gives an empty list.
		/// </summary>
		private List<string> GetTransportRuleIncidentReportContentProperty(PSObject data, string propertyName)
		{
			var result = new List<string>();
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) || data.GetProperty(propertyName) == null)
				{
					return result;
				}

				var array = (Array)GetPSObjectProperty(data, propertyName);
				if (array == null)
				{
					return result;
				}

				foreach (var item in array)
				{
					result.Add(item.ToString());
				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRuleIncidentReportContentProperty'. Property name:'" + propertyName + "'", ex);
			}
			return result;
		}

		/// <summary>
		/// Reads a Word[] property and parses the first word's Value as the enum name. If the array
		/// is empty, FirstOrDefault gives null and the dereference throws; a name that is not an
		/// enum member makes Enum.Parse throw. Both cases are logged and return null.
		/// </summary>
		private ExchangeTransportRuleSenderRecipientSupervisionListEnum? GetTransportRuleSenderRecipientSupervisionListProperty(PSObject item, string propName)
		{
			try
			{
				if (!item.Properties.Any(o => o.Name == propName) || item.GetProperty(propName) == null)
				{
					return null;
				}

				if (GetPSObjectProperty(item, propName) == null)
				{
					return null;
				}

				var result = item.GetProperty<Word[]>(propName).ToArray().FirstOrDefault();

				return (ExchangeTransportRuleSenderRecipientSupervisionListEnum)Enum.Parse(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), result.Value.ToString());
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRuleSenderRecipientSupervisionListProperty'. Property name:'" + propName + "'", ex);
			}
			return null;
		}

		/// <summary>
		/// Joins array elements into one string. With ["a","b"] the result is "a\r\nb" when
		/// linebreak is true and "a, b" when it is false; an empty array gives "" rather than null.
		/// </summary>
		private string GetTransportRulePatternProperty(PSObject item, string propName, bool linebreak = true)
		{
			try
			{
				if (!item.Properties.Any(o => o.Name == propName) || item.GetProperty(propName) == null)
				{
					return null;
				}

				var array = (Array)GetPSObjectProperty(item, propName);
				if (array == null)
				{
					return null;
				}

				var result = new StringBuilder();
				var count = 0;
				foreach (var el in array)
				{
					// The separator goes before every element except the first, so there is never
					// a leading or trailing separator.
					if (count > 0)
					{
						result.Append(linebreak ? "\r\n" : ", ");
					}

					result.Append(el.ToString());
					count++;
				}

				return result.ToString();
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRulePatternProperty'. Property name:'" + propName + "'", ex);
			}
			return null;
		}


		/// <summary>
		/// Resolves each account name in an object[] property through GetExchangeAccount. Each
		/// lookup has its own try, so one failing name is logged and skipped without stopping the
		/// rest; names that resolve to null are also left out.
		/// </summary>
		private List<ExchangeAccount> GetTransportRuleRecipientIdParameter(Runspace executor, PSObject data, string propertyName)
		{
			var result = new List<ExchangeAccount>();
			ExchangeAccount account = null;
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) || data.GetProperty(propertyName) == null)
				{
					return result;
				}

				// This cast needs exactly object[]; any other array type throws, and the outer
				// catch returns the empty list.
				var array = (object[])GetPSObjectProperty(data, propertyName);
				if (array == null)
				{
					return result;
				}

				foreach (var accountName in array.Select(x => x.ToString()))
				{
					try
					{
						account = GetExchangeAccount(executor, accountName);
						if (account != null)
						{
							result.Add(account);
						}
					}
					catch (Exception accountEx)
					{
						ExchangeLog.LogError("Error on function 'GetTransportRuleRecipientIdParameter'. Property name:'" + propertyName + "'. Account Id:'" + accountName + "'", accountEx);
					}
				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRuleRecipientIdParameter'. Property name:'" + propertyName + "'", ex);
			}
			return result;
		}

		/// <summary>
		/// Single-value form of GetTransportRuleRecipientIdParameter: the property's string form is
		/// looked up once, and a missing property or a failed lookup gives null.
		/// </summary>
		private ExchangeAccount GetTransportRuleRecipientIdParameterSingle(Runspace executor, PSObject data, string propertyName)
		{
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) || data.GetProperty(propertyName) == null)
				{
					return null;
				}

				var item = GetPSObjectProperty(data, propertyName);
				if (item == null)
				{
					return null;
				}

				return GetExchangeAccount(executor, item.ToString());
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRuleRecipientIdParameterSingle'. Property name:'" + propertyName + "'", ex);
			}
			return null;
		}

		/// <summary>
		/// Parses "Name:Value" strings into numbered parameters. Ids start at 1, and index is
		/// incremented before Value is read, so an entry without ':' still uses up an id:
		/// ["a:1","bad","c:2"] gives ids 1 and 3. Blank entries are skipped without using an id.
		/// </summary>
		private List<ExchangeTransportRulePropertyParameter> GetTransportRulePropertiesListParameter(PSObject data, string propertyName)
		{
			var index = 1;

			var result = new List<ExchangeTransportRulePropertyParameter>();
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) || data.GetProperty(propertyName) == null)
				{
					return result;
				}

				var array = (Array)GetPSObjectProperty(data, propertyName);
				if (array == null)
				{
					return result;
				}

				foreach (var item in array)
				{
					var linkText = item.ToString();
					if (!String.IsNullOrWhiteSpace(linkText))
					{
						try
						{
							// Expects "Name:Value". Only the first ':' splits, so "a:b:c" gives
							// Name "a" and Value "b:c". With no ':' at all, arItem[1] throws and
							// the entry is skipped and logged.
							var arItem = linkText.Split(new char[] { ':' }, 2);

							var cp = new ExchangeTransportRulePropertyParameter();
							cp.Id = index++;
							cp.Name = arItem[0];
							cp.Value = arItem[1];

							result.Add(cp);
						}
						catch (Exception ex)
						{
							ExchangeLog.LogError("Error on function 'GetTransportRulePropertiesListParameter'. Property name:'" + propertyName + "'. Value: " + linkText, ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRulePropertiesListParameter'. Property name:'" + propertyName + "'", ex);
			}
			return result;
		}

		/// <summary>
		/// Reverse of GetTransportRulePropertiesListParameter. Ids are dropped, and a null or empty
		/// input gives an empty list.
		/// </summary>
		private List<string> BuildTransportRulePropertiesListParameter(List<ExchangeTransportRulePropertyParameter> data)
		{
			var result = new List<string>();

			try
			{
				if (data == null || data.Count == 0)
				{
					return result;
				}

				foreach (var el in data)
				{
					// This produces the same "Name:Value" form that
					// GetTransportRulePropertiesListParameter parses, so a Name containing ':'
					// will not round-trip.
					result.Add(el.Name + ":" + el.Value);
				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'BuildTransportRulePropertiesListParameter'.", ex);
			}
			return result;

		}

		/// <summary>
		/// Parses each element's string form as a flat brace-wrapped list of key:value pairs. For
		/// {"id":"X","mincount":"1"} the keys are trimmed of quotes and lowercased, giving Name "X"
		/// and MinCount "1". Unknown keys are ignored, and an element that fails to parse is logged
		/// and left out.
		/// </summary>
		private List<ExchangeTransportSensitiveInfoParameter> GetTransportRuleSensitiveInfoListParameter(PSObject data, string propertyName)
		{
			var result = new List<ExchangeTransportSensitiveInfoParameter>();
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) || data.GetProperty(propertyName) == null)
				{
					return result;
				}

				var array = (Array)GetPSObjectProperty(data, propertyName);
				if (array == null)
				{
					return result;
				}

				foreach (var item in array)
				{
					try
					{
						var itemString = item.ToString();
						var itemParam = new ExchangeTransportSensitiveInfoParameter();
						// Each pair is split on every ':' and only the first two parts are kept,
						// so a value containing ':' is cut short. A segment with no ':' or a
						// repeated key throws inside ToDictionary and skips the whole element.
						foreach (var node in itemString
							.Trim('{')
							.Trim('}')
							.Split(',')
							.Select(c => c.Split(':'))
							.ToDictionary(pair => pair[0].Trim('\"').Trim().ToLower(), pair => pair[1].Trim('\"').Trim()))
						{
							if (node.Key == "id")
							{
								itemParam.Name = node.Value;
							}
							else if (node.Key == "guid")
							{
								itemParam.Identity = node.Value;
							}
							else if (node.Key == "mincount")
							{
								itemParam.MinCount = node.Value;
							}
							else if (node.Key == "maxcount")
							{
								itemParam.MaxCount = node.Value;
							}
							else if (node.Key == "minconfidence")
							{
								itemParam.MinConfidence = node.Value;
							}
							else if (node.Key == "maxconfidence")
							{
								itemParam.MaxConfidence = node.Value;
							}
						}

						result.Add(itemParam);
					}
					catch (Exception ex)
					{
						ExchangeLog.LogError("Error on function 'GetTransportRuleSensitiveInfoListParameter'. Property name:'" + propertyName + "'.", ex);
					}
				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'GetTransportRuleSensitiveInfoListParameter'. Property name:'" + propertyName + "'", ex);
			}
			return result;
		}

		/// <summary>
		/// Turns sensitive-info parameters into the Hashtables passed to cmdlets. Name is added
		/// only when not blank, and each count or confidence is added only if it parses as an int:
		/// MinCount "5" becomes minCount 5, while "abc" is left out. Identity is never written.
		/// </summary>
		private List<Hashtable> BuildTransportRuleSensitiveInfoListParameter(List<ExchangeTransportSensitiveInfoParameter> data)
		{
			var result = new List<Hashtable>();

			try
			{
				if (data == null || data.Count == 0)
				{
					return new List<Hashtable>();
				}

				foreach (var item in data)
				{
					var ht = new Hashtable();

					if (!String.IsNullOrWhiteSpace(item.Name))
					{
						ht.Add("Name", item.Name);
					}
					// value is reused by all four TryParse calls; each call overwrites it before
					// the matching Add reads it.
					int value;
					if (!String.IsNullOrWhiteSpace(item.MinCount) && int.TryParse(item.MinCount, out value))
					{
						ht.Add("minCount", value);
					}

					if (!String.IsNullOrWhiteSpace(item.MaxCount) && int.TryParse(item.MaxCount, out value))
					{
						ht.Add("maxCount", value);
					}

					if (!String.IsNullOrWhiteSpace(item.MinConfidence) && int.TryParse(item.MinConfidence, out value))
					{
						ht.Add("minConfidence", value);
					}

					if (!String.IsNullOrWhiteSpace(item.MaxConfidence) && int.TryParse(item.MaxConfidence, out value))
					{
						ht.Add("maxConfidence", value);
					}

					// A Hashtable is added even when none of its fields qualified, so the output
					// keeps one entry for each input item.
					result.Add(ht);

				}
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError("Error on function 'BuildTransportRuleSensitiveInfoListParameter'", ex);
			}
			return result;
		}
		#endregion
	}
}
