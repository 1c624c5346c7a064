/*
 * Manages Exchange Online transport rules through a PowerShell runspace executor obtained per call
 * from the credentials, and converts rule properties between PowerShell result objects and the
 * provider's parameter types. Create and Update hand command building to
 * CreateUpdateTransportRuleCommand and rethrow after logging, while Remove, Enable, Disable and
 * priority changes log command failures and return false. Every public method brackets its work
 * with LogStart and LogEnd under the same label. The private Get helpers read a named property
 * from a returned PSObject, give an empty list or null when it is absent, and log rather than
 * throw on bad data; the Build helpers turn parameter lists back into cmdlet argument shapes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using TalleRex.Providers.Common;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.Common.Runspace;
using System.Management.Automation.Runspaces;
using System.Data;
using System.Collections;
using System.Reflection;
using System.Management.Automation;
using System.Text;


namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
	public abstract partial class ExchangeOnline : HostingServiceProviderBase, TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer
	{
		#region Transport Rule

		/// <summary>
		/// Returns the Guid property of the first object the command yields; if the command yields
		/// nothing, First throws, and like any other failure the exception is logged and rethrown
		/// rather than turned into a return value.
		/// </summary>
		public virtual string CreateTransportRule(
			ExchangeOnlineCredentials credentials,
			ExchangeOnlineTransportRule rule)
		{
			ExchangeOnlineLog.LogStart("Create Transport Rule");

			try
			{
				return GetRunspaceExecutor(credentials)
					.Execute(CreateUpdateTransportRuleCommand(credentials, rule, false))
					.First()
					.GetString("Guid");
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex);
				throw;
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Create Transport Rule");
			}
		}

		/// <summary>
		/// Returns true whenever the command completes; the command's output is not inspected, so
		/// the only failure signal is the rethrown exception.
		/// </summary>
		public virtual bool UpdateTransportRule(
			ExchangeOnlineCredentials credentials,
			ExchangeOnlineTransportRule rule)
		{
			ExchangeOnlineLog.LogStart("Update Transport Rule");

			ResultObject result = new ResultObject();
			result.IsSuccess = true;

			try
			{
				// The true flag passed to CreateUpdateTransportRuleCommand is the only difference
				// from the create path, which passes false.
				var r = GetRunspaceExecutor(credentials)
					.Execute(CreateUpdateTransportRuleCommand(credentials, rule, true));
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex);
				throw;
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Update Transport Rule");
			}

			return true;

		}

		/// <summary>
		/// Command failures are swallowed: the exception is logged and the method falls through to
		/// return false. The executor is obtained before the try, so an exception from
		/// GetRunspaceExecutor is not caught here and reaches the caller.
		/// </summary>
		public virtual bool RemoveTransportRule(
			ExchangeOnlineCredentials credentials,
			string identity)
		{
			ExchangeOnlineLog.LogStart("Remove Transport Rule");

			IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);

			try
			{
				var cmd = new EoRunspaceCommand("Remove-TransportRule");
				cmd.AddParameter("Identity", identity);
				// Confirm set to false keeps the cmdlet from prompting for confirmation, which a
				// runspace driven from code could not answer.
				cmd.AddParameter("Confirm", false);

				executor.Execute(cmd);
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Remove Transport Rule");
			}

			return false;
		}

		/// <summary>
		/// Same shape as RemoveTransportRule: true on success, false after a logged command
		/// failure, with executor errors escaping uncaught.
		/// </summary>
		public virtual bool EnableTransportRule(
			ExchangeOnlineCredentials credentials,
			string identity)
		{
			ExchangeOnlineLog.LogStart("Enable Transport Rule");

			IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);

			try
			{
				var cmd = new EoRunspaceCommand("Enable-TransportRule");
				cmd.AddParameter("Identity", identity);
				cmd.AddParameter("Confirm", false);

				executor.Execute(cmd);
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Enable Transport Rule");
			}

			return false;
		}

		/// <summary>
		/// Mirrors EnableTransportRule with Disable-TransportRule, including the false return on a
		/// logged failure.
		/// </summary>
		public virtual bool DisableTransportRule(
			ExchangeOnlineCredentials credentials,
			string identity)
		{
			ExchangeOnlineLog.LogStart("Disable Transport Rule");

			IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
			

			try
			{
				var cmd = new EoRunspaceCommand("Disable-TransportRule");
				cmd.AddParameter("Identity", identity);
				cmd.AddParameter("Confirm", false);

				executor.Execute(cmd);
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex); 
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Disable Transport Rule");
			}

			return false;
		}

		/// <summary>
		/// Sets only Priority on the existing rule through Set-TransportRule; the value is passed
		/// through unchanged, with no range check in this method.
		/// </summary>
		public virtual bool UpdateTransportRulePriority(
			ExchangeOnlineCredentials credentials,
			string identity,
			int priority)
		{
			ExchangeOnlineLog.LogStart("Update Transport Rule Priority");

			IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
			
			try
			{
				var cmd = new EoRunspaceCommand("Set-TransportRule");
				cmd.AddParameter("Identity", identity);
				cmd.AddParameter("Priority", priority);
				cmd.AddParameter("Confirm", false);

				executor.Execute(cmd);
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Update Transport Rule Priority");
			}

			return false;
		}

		/// <summary>
		/// Reads the property's text and splits it on single spaces, so "A B" gives "A" and "B"
		/// while a double space yields an empty entry. A missing or null property gives an empty
		/// list, and an exception is logged with the property name before the list is returned.
		/// </summary>
		private List<string> GetTransportRuleIncidentReportContentProperty(
			System.Management.Automation.PSObject data,
			string propertyName)
		{
			List<string> attachmentProperties = new List<string>();
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) ||
					data.GetProperty(propertyName) == null)
				{
					return attachmentProperties;
				}
				object p = this.GetPSObjectProperty(data, propertyName);
				if (p == null)
				{
					return attachmentProperties;
				}
				attachmentProperties.AddRange(p.ToString().Split(' '));
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'GetTransportRuleIncidentReportContentProperty'. " +
					"Property name:'" + propertyName + "'", ex);
			}
			return attachmentProperties;
		}

		/// <summary>
		/// Resolves each id in the property's ArrayList to an account through GetAccount. A lookup
		/// that throws is logged with its id and skipped, and a null account is dropped, so the
		/// result can be shorter than the id list. If the base object is not an ArrayList the as
		/// cast yields null and the foreach throws, which the outer catch logs before the empty
		/// list is returned.
		/// </summary>
		private List<ExchangeOnlineAccount> GetTransportRuleRecipientIdParameter(
			IRunspaceExecutor executor,
			System.Management.Automation.PSObject data,
			string propertyName)
		{
			List<ExchangeOnlineAccount> recipients = new List<ExchangeOnlineAccount>();
			ExchangeOnlineAccount r = null;
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) ||
					data.GetProperty(propertyName) == null)
				{
					return recipients;
				}
				
				object p = this.GetPSObjectProperty(data, propertyName);
				if (p == null)
				{
					// No Id selected
					return recipients;
				}
				
				
				// It can be a collection of ids
				foreach (string c in
					data.GetProperty<System.Management.Automation.PSObject>(propertyName)
						.BaseObject as System.Collections.ArrayList)
				{
					try
					{
						r = GetAccount(executor, c);
						if (r != null)
						{
							recipients.Add(r);
						}
					}
					catch (Exception ex)
					{
						ExchangeOnlineLog.LogError(
							"Error on function 'GetTransportRuleRecipientIdParameter'. " +
							"Property name:'" + propertyName + "'. " +
							"Account Id:'" + c + "'", ex);
					}
				}
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'GetTransportRuleRecipientIdParameter'. " +
					"Property name:'" + propertyName + "'", ex);
			}
			return recipients;
		}

		/// <summary>
		/// Resolves a single-valued property by passing its ToString text to GetAccount; absence, a
		/// null value or an exception all give null, the last one also being logged.
		/// </summary>
		private ExchangeOnlineAccount GetTransportRuleRecipientIdParameterSingle(
			IRunspaceExecutor executor,
			System.Management.Automation.PSObject data,
			string propertyName)
		{
			try
			{
				if(!data.Properties.Any(o => o.Name == propertyName) ||
					data.GetProperty(propertyName) == null)
				{
					return null;
				}
				object p = this.GetPSObjectProperty(data, propertyName);
				if (p == null)
				{
					return null;
				}
				return GetAccount(executor, p.ToString());
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'GetTransportRuleRecipientIdParameterSingle'. " +
					"Property name:'" + propertyName + "'", ex);
			}
			return null;
		}

		/// <summary>
		/// Parses "name:value" entries into parameters whose Ids are numbered from 1 in list order;
		/// blank or whitespace entries are skipped without using an Id.
		/// </summary>
		private List<ExchangeOnlineTransportRulePropertyParameter> GetTransportRulePropertiesListParameter(
			System.Management.Automation.PSObject data,
			string propertyName)
		{
			int counter = 1;
			List<ExchangeOnlineTransportRulePropertyParameter> properties = new List<ExchangeOnlineTransportRulePropertyParameter>();
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) ||
					data.GetProperty(propertyName) == null)
				{
					return properties;
				}

				object p = this.GetPSObjectProperty(data, propertyName);
				if (p == null)
				{
					// No header name / values
					return properties;
				}

				// It can be a collection of names/values
				foreach (string c in
					data.GetProperty<System.Management.Automation.PSObject>(propertyName)
						.BaseObject as System.Collections.ArrayList)
				{
					if (!String.IsNullOrWhiteSpace(c))
					{
						try
						{
							// The text before the first colon is the name and everything after
							// it is the value. For "X-Tag:a:b" the pair is Name "X-Tag",
							// Value "a:b". An entry without a colon throws on kv[1] and is logged
							// and skipped.
							string[] kv = c.Split(new char[] { ':' }, 2);
							// counter++ runs before kv[1] is read in the initializer, so an entry
							// that fails still consumes an Id: entries "A:1", "B", "C:2" give the
							// pairs A/1 with Id 1 and C/2 with Id 3.
							properties.Add(
								new ExchangeOnlineTransportRulePropertyParameter()
								{
									Id = counter++,
									Name = kv[0],
									Value = kv[1]
								});
						}
						catch (Exception ex)
						{
							ExchangeOnlineLog.LogError(
								"Error on function 'GetTransportRulePropertiesListParameter'. " +
								"Property name:'" + propertyName + "'. " +
								"Value: " + c, ex);
						}
					}
				}

			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'GetTransportRulePropertiesListParameter'. " +
					"Property name:'" + propertyName + "'", ex);
			}
			return properties;
		}

		/// <summary>
		/// Inverse of GetTransportRulePropertiesListParameter: each parameter becomes Name + ":" +
		/// Value, so Name "X-Tag" and Value "a:b" give "X-Tag:a:b", which parses back to the same
		/// pair. A null or empty input gives an empty list.
		/// </summary>
		private List<string> BuildTransportRulePropertiesListParameter(
			List<ExchangeOnlineTransportRulePropertyParameter> data)
		{
			List<string> properties = new List<string>();
			try
			{
				if (data == null || data.Count == 0)
				{
					return properties;
				}

				foreach (ExchangeOnlineTransportRulePropertyParameter r in data)
				{
					properties.Add(r.Name + ":" + r.Value);
				}
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'BuildTransportRulePropertiesListParameter'.", ex);
			}
			return properties;
		}

		/// <summary>
		/// Parses each entry as a brace-wrapped, comma-separated list of key:value pairs and maps
		/// recognised keys onto one sensitive-info parameter per entry; unrecognised keys are
		/// ignored. The id key fills Name and the guid key fills Identity.
		/// </summary>
		private List<ExchangeOnlineTransportSensitiveInfoParameter> GetTransportRuleSensitiveInfoListParameter(
			System.Management.Automation.PSObject data,
			string propertyName)
		{
			List<ExchangeOnlineTransportSensitiveInfoParameter> sensitive = new List<ExchangeOnlineTransportSensitiveInfoParameter>();
			try
			{
				if (!data.Properties.Any(o => o.Name == propertyName) ||
					data.GetProperty(propertyName) == null)
				{
					return sensitive;
				}

				object p = this.GetPSObjectProperty(data, propertyName);
				if (p == null)
				{
					// No sensetive info selected
					return sensitive;
				}

				// It can be a collection of ids
				foreach (string c in
					data.GetProperty<System.Management.Automation.PSObject>(propertyName)
						.BaseObject as System.Collections.ArrayList)
				{
					try
					{
						ExchangeOnlineTransportSensitiveInfoParameter o =
							new ExchangeOnlineTransportSensitiveInfoParameter();
						// Splitting on every comma and colon means a value containing either
						// character is cut apart: only the first two pieces of a pair are used,
						// and a pair with no colon throws on pair[1], so the whole entry is logged
						// and skipped.
						IEnumerable<string[]> pairs = from pair in c.Trim('{').Trim('}').Split(',')
									  select pair.Split(':');

						// Keys are stripped of quotes and surrounding whitespace and lower-cased,
						// so "MinCount" and "minCount" both reach the mincount branch; a repeated
						// key makes ToDictionary throw and drops the entry. For
						// {"Id":"X","minCount":"2"} the pairs are Id/X and minCount/2, giving Name
						// "X" and MinCount "2".
						foreach (KeyValuePair<string, string> d in pairs.ToDictionary(pair =>
							pair[0].Trim('"').Trim().ToLower(), pair => pair[1].Trim('"').Trim()))
						{
							if (d.Key == "id")
							{
								o.Name = d.Value;
							}
							else if (d.Key == "guid")
							{
								o.Identity = d.Value;
							}
							else if (d.Key == "mincount")
							{
								o.MinCount = d.Value;
							}
							else if (d.Key == "maxcount")
							{
								o.MaxCount = d.Value;
							}
							else if (d.Key == "minconfidence")
							{
								o.MinConfidence = d.Value;
							}
							else if (d.Key == "maxconfidence")
							{
								o.MaxConfidence = d.Value;
							}
						}
						sensitive.Add(o);
					}
					catch (Exception ex)
					{
						ExchangeOnlineLog.LogError(
							"Error on function 'GetTransportRuleSensitiveInfoListParameter'. " +
							"Property name:'" + propertyName + "'. " +
							"Value: '" + c + "'", ex);
					}
				}
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'GetTransportRuleSensitiveInfoListParameter'. " +
					"Property name:'" + propertyName + "'", ex);
			}
			return sensitive;
		}

		/// <summary>
		/// Turns each parameter into a Hashtable for the cmdlet, adding Name and whichever of the
		/// four count and confidence values parse as Int32; MinCount "5" becomes minCount 5, while
		/// a value such as "any" is left out. Identity is not carried over, and an entry with
		/// nothing usable still adds an empty Hashtable.
		/// </summary>
		private List<Hashtable> BuildTransportRuleSensitiveInfoListParameter(
			List<ExchangeOnlineTransportSensitiveInfoParameter> data)
		{
			List<Hashtable> items = new List<System.Collections.Hashtable>();
			try
			{
				if (data == null || data.Count == 0)
				{
					return new List<Hashtable>();
				}

				foreach (ExchangeOnlineTransportSensitiveInfoParameter s in data)
				{
					Hashtable ht = new Hashtable();
					if (!String.IsNullOrWhiteSpace(s.Name))
					{
						ht.Add("Name", s.Name);
					}
                    int min;
					if (!String.IsNullOrWhiteSpace(s.MinCount) && Int32.TryParse(s.MinCount, out min))
					{
						ht.Add("minCount", min);
					}
                    int max;
					if (!String.IsNullOrWhiteSpace(s.MaxCount) && Int32.TryParse(s.MaxCount, out max))
					{
						ht.Add("maxCount", max);
					}
					int minConf;
					if (!String.IsNullOrWhiteSpace(s.MinConfidence) && Int32.TryParse(s.MinConfidence, out minConf))
					{
						ht.Add("minConfidence", minConf);
					}
					int maxConf;
					if (!String.IsNullOrWhiteSpace(s.MaxConfidence) && Int32.TryParse(s.MaxConfidence, out maxConf))
					{
						ht.Add("maxConfidence", maxConf);
					}
					items.Add(ht);
				}
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError(
					"Error on function 'BuildTransportRuleSensitiveInfoListParameter'", ex);
			}
			return items;
		}

		#endregion

	}
}
