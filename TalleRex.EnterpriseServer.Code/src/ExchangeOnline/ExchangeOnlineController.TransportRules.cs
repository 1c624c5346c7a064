/*
 * Exposes Exchange Online mailbox rules, transport rules and global transport rule templates to
 * the rest of the server. Most methods open a task on _taskManager, resolve the organization from
 * itemId, derive credentials and a MOS service id from its package, and call the Exchange Online
 * server proxy. Transport rule changes are then mirrored into locally stored rule associations
 * through ExchangeCommonHelper, but only after the remote call reports success. "Apply to all" and
 * "remove from all" for mailbox rules queue a one-time scheduled task instead of acting directly.
 * Failures are passed to _taskManager.WriteError and the exception it returns is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
	public partial class ExchangeOnlineController : IExchangeOnlineController
	{
		#region Exchange Online Mailbox Rules

		public ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_MESSAGE_CLASSIFICATION_EXCHANGE_ONLINE_MAILBOX_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrNull(itemId);
					// Unlike the other lookups here, a missing organization is not an error:
					// callers get an empty array rather than an exception.
					if (organization == null)
					{
						return Array.Empty<ExchangeOnlineMailboxRuleMessageClassification>();
					}

					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);
					var mosServiceId = GetMosServiceId(organization.PackageId);
					var exchangeOnlineServer = GetExchangeOnlineServer(mosServiceId, itemId);
					return exchangeOnlineServer.GetMessageClassification(exchangeOnlineCredentials);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// A null itemId marks a global rule; only then is the admin check made, and a failed check
		/// returns silently without scheduling anything or raising an error.
		/// </summary>
		public void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
		{
			// check account
			if (!itemId.HasValue && _securityContext.CheckAccount(DemandAccount.IsAdmin) < 0) 
				return;

			// Global requests have no organization to take a package from, so the task is filed
			// under package 1.
			var packageId = itemId.HasValue
				? GetOrganizationOrException(itemId.Value).PackageId
				: 1;

			// The work runs later as a one-time scheduled task; its three parameters are stored as
			// strings, so ITEM_ID is null for a global rule and IS_EXCHANGE_GLOBAL_RULE becomes
			// "True" or "False".
			_organizationController.Value.AddScheduleTask(packageId, "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL", "Apply Mailbox Rule To All Mailboxes",  "OneTime", new[]
			{
				new ScheduleTaskParameterInfo
				{
					TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "RULE_ID",
					ParameterValue = ruleId.ToString()
				},
				new ScheduleTaskParameterInfo
				{
					TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "ITEM_ID",
					ParameterValue = itemId?.ToString()
				},
				new ScheduleTaskParameterInfo
				{
					TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
					DataType = ScheduleTaskParameterType.Bool,
					ParameterId = "IS_EXCHANGE_GLOBAL_RULE",
					ParameterValue = isExchangeGlobalRule.ToString()
				}
			});
		}

		/// <summary>
		/// Mirrors ExchangeOnlineMailboxRuleApplyToAll, with the same admin gate and package 1
		/// fallback, but queues the remove-from-all task.
		/// </summary>
		public void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
		{
			// check account
			if (!itemId.HasValue && _securityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
				return;

			var packageId = itemId.HasValue
				? GetOrganizationOrException(itemId.Value).PackageId
				: 1;

			_organizationController.Value.AddScheduleTask(packageId, "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL", "Remove Mailbox Rule From All Mailboxes", "OneTime", new[]
			{
				new ScheduleTaskParameterInfo
				{
					TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "RULE_ID",
					ParameterValue = ruleId.ToString()
				},
				new ScheduleTaskParameterInfo
				{
					TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "ITEM_ID",
					ParameterValue = itemId?.ToString()
				},
				new ScheduleTaskParameterInfo
				{
					TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
					DataType = ScheduleTaskParameterType.Bool,
					ParameterId = "IS_EXCHANGE_GLOBAL_RULE",
					ParameterValue = isExchangeGlobalRule.ToString()
				}
			});
		}

		public bool EnableMailboxRule(int accountId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ENABLE_MAILBOX_RULE"))
			{
				try
				{
					// The organization is reached through the account's item, so an account
					// without an organization fails in GetOrganizationOrException before the
					// account name is read.
					var itemId = _dataProvider.GetItemIdByAccountId(accountId);
					var organization = GetOrganizationOrException(itemId);

					var accountName = _dataProvider.GetAccountNameByAccountId(accountId);
					// The name is attached to the task before validation, so even a blank-name
					// failure is logged against whatever name was found.
					accountName.SetItemName(_taskManager);

					if (string.IsNullOrWhiteSpace(accountName))
					{
						throw new ItemNotFoundException("Account name not found");
					}

					var credentials = GetExchangeOnlineCredentials(organization);
					var mosServiceId = GetMosServiceId(organization.PackageId);

					var result = GetExchangeOnlineServer(mosServiceId, itemId)
						.EnableMailboxRule(credentials, accountName, identity);

					// The audit entry is written whenever the server call returns, whatever its
					// boolean result; a thrown exception skips it.
					LogAccountAuditEventById(accountId, ObjectAuditLogActionType.UPDATE,
						"Mailbox rule enabled", new { identity });
					return result;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public bool DisableMailboxRule(int accountId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DISABLE_MAILBOX_RULE"))
			{
				try
				{
					// Same lookup chain as EnableMailboxRule: account to item, item to
					// organization, then account name.
					var itemId = _dataProvider.GetItemIdByAccountId(accountId);
					var organization = GetOrganizationOrException(itemId);

					var accountName = _dataProvider.GetAccountNameByAccountId(accountId);
					accountName.SetItemName(_taskManager);

					if (string.IsNullOrWhiteSpace(accountName))
					{
						throw new ItemNotFoundException("Account name not found");
					}

					var credentials = GetExchangeOnlineCredentials(organization);
					var mosServiceId = GetMosServiceId(organization.PackageId);

					var result = GetExchangeOnlineServer(mosServiceId, itemId)
						.DisableMailboxRule(credentials, accountName, identity);

					// Logged on any normal return, including a false result from the server.
					LogAccountAuditEventById(accountId, ObjectAuditLogActionType.UPDATE,
						"Mailbox rule disabled", new { identity });
					return result;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public bool GetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId)
		{
			// This task uses the "EXCHANGE" source name rather than ExchangeOnlineTaskSourceName,
			// so it is grouped differently in task logs.
			using (_taskManager.StartTask("EXCHANGE", "GET_IS_MAILBOX_RULE_AUTOMATIC"))
			{
				try
				{
					var eoMr = _dataProvider.GetExchangeOnlineMailboxRuleAutomatic(itemId, mailboxRuleId);
					// No stored record for the item and rule means the rule is treated as not
					// automatic.
					return eoMr != null ? eoMr.AddToNewMailboxesAutomatically : false;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
		{
			using (_taskManager.StartTask("EXCHANGE", "SET_IS_MAILBOX_RULE_AUTOMATIC"))
			{
				try
				{
					// Only the local flag is written; nothing is sent to Exchange Online.
					_dataProvider.SetIsExchangeOnlineMailboxRuleAutomatic(itemId, mailboxRuleId, value);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		#endregion

		#region Transport Rules

		public List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_TRANSPORT_RULES"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					// The list call passes a null identity and basic info by default, and results
					// are ordered by ascending Priority before being returned and stored.
					var rules = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).GetTransportRules(exchangeOnlineCredentials, null, getOnlyBasicInfo).OrderBy(o => o.Priority).ToList();

					// Every fetched rule is projected into a database model with its Id as
					// IdentityGuid and IsO365 set, and the whole list is handed to
					// AssociateTransportRules in one call.
					ExchangeCommonHelper.AssociateTransportRules(itemId, rules.Select(x => new ExchangeTransportRuleDbModel
					{
						ItemID = itemId,
						IdentityGuid = x.Id,
						Name = x.Name,
						Priority = x.Priority,
						Enabled = x.Enabled,
						IsO365 = true
					}).ToList(), true, _taskManager, _dataProvider);

					return rules;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Defaults to full details, unlike GetTransportRules, which defaults to basic info.
		/// </summary>
		public ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					var rule = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).GetTransportRules(exchangeOnlineCredentials, identity, getOnlyBasicInfo).FirstOrDefault();

					// A rule the server does not return leaves the stored association untouched,
					// and the caller receives null.
					if (rule != null)
					{
						ExchangeCommonHelper.UpdateAssociationTransportRule(new ExchangeTransportRuleDbModel
						{
							ItemID = itemId,
							Name = rule.Name,
							Priority = rule.Priority,
							Enabled = rule.Enabled,
							IdentityGuid = rule.Id,
							IsO365 = true
						}, _taskManager, _dataProvider);
					}

					return rule;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public string CreateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					// The server returns the new rule's identity; a blank identity is returned as
					// is without creating a local association.
					var ruleIdentity = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).CreateTransportRule(exchangeOnlineCredentials, rule);

					if (!string.IsNullOrWhiteSpace(ruleIdentity))
					{
						// The identity goes to the helper separately because the model is built
						// from the caller's rule, which has no server Id yet.
						ExchangeCommonHelper.AddAssociationTransportRule(ruleIdentity, new ExchangeTransportRuleDbModel
						{
							ItemID = itemId,
							Name = rule.Name,
							Priority = rule.Priority,
							Enabled = rule.Enabled,
							IsO365 = true
						}, _taskManager, _dataProvider);
					}

					return ruleIdentity;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public bool UpdateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					// The caller's rule must carry its Id, since that value becomes the
					// IdentityGuid of the stored association.
					var retValue = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).UpdateTransportRule(exchangeOnlineCredentials, rule);

					// A false result leaves local data as it was, so the stored association only
					// follows changes the server accepted.
					if (retValue)
					{
						ExchangeCommonHelper.UpdateAssociationTransportRule(new ExchangeTransportRuleDbModel
						{
							ItemID = itemId,
							Name = rule.Name,
							Priority = rule.Priority,
							Enabled = rule.Enabled,
							IdentityGuid = rule.Id,
							IsO365 = true
						}, _taskManager, _dataProvider);
					}

					return retValue;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public bool RemoveTransportRule(int itemId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DELETE_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					var retValue = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).RemoveTransportRule(exchangeOnlineCredentials, identity);

					if (retValue)
					{
						// The association is removed only after the server confirms the delete.
						ExchangeCommonHelper.RemoveAssociationTransportRule(itemId, identity, _taskManager, _dataProvider);
					}

					return retValue;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public bool EnableTransportRule(int itemId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ENABLE_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					var retValue = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).EnableTransportRule(exchangeOnlineCredentials, identity);

					if (retValue)
					{
						// Only the Enabled field of the stored association is changed; name and
						// priority keep their stored values.
						ExchangeCommonHelper.UpdateAssociationTransportRuleEnabledFieldOnly(identity, true, _taskManager, _dataProvider);
					}

					return retValue;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public bool DisableTransportRule(int itemId, string identity)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DISABLE_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					var retValue = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).DisableTransportRule(exchangeOnlineCredentials, identity);

					if (retValue)
					{
						// Same as the enable path but stores Enabled as false.
						ExchangeCommonHelper.UpdateAssociationTransportRuleEnabledFieldOnly(identity, false, _taskManager, _dataProvider);
					}

					return retValue;
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Shifts a rule one place up or down in Exchange Online priority order; a lower number
		/// means higher precedence.
		/// </summary>
		public bool MoveTransportRule(int itemId, string identity, bool moveDown)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MOVE_TRANSPORT_RULE"))
			{
				try
				{
					var organization = GetOrganizationOrException(itemId);
					var exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

					var priorityValue = 0;

					var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

					// The current priority comes from the server, while the bounds below come from
					// ExchangeCommonHelper for this item.
					var rule = exchangeOnlineServer.GetTransportRules(exchangeOnlineCredentials, identity, false).FirstOrDefault();

					if (rule != null)
					{
						var priorityMinMaxValues = ExchangeCommonHelper.GetTransportRulesMinMaxPriority(itemId, true, _taskManager, _dataProvider);
						
						// Moving up decreases the number: priority 3 becomes 2, unless 3 is
						// already the minimum, in which case the method reports success without
						// calling the server.
						if (!moveDown)
						{
							if (rule.Priority == priorityMinMaxValues.MinPriority)
							{
								return true;
							}
							priorityValue = rule.Priority - 1;
						}
						else
						{
							// Moving down increases it: priority 2 with a maximum of 5 becomes 3;
							// at the maximum nothing is sent and true is returned.
							if (rule.Priority == priorityMinMaxValues.MaxPriority)
							{
								return true;
							}
							priorityValue = rule.Priority + 1;
						}
					}

					// Stored associations are not updated here; they are refreshed the next time
					// rules are read through GetTransportRules or GetTransportRule.
					return exchangeOnlineServer.UpdateTransportRulePriority(exchangeOnlineCredentials, identity, priorityValue);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}
		
		#endregion

		#region Global Transport Rule Templates
		
		public List<GlobalExchangeOnlineTransportRuleTemplate> GetGlobalTransportRuleTemplates()
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_GLOBAL_TRANSPORT_RULE_TEMPLATES"))
			{
				try
				{
					// No organization is involved; each stored template is converted through
					// ToGlobalTransportRuleTemplate.
					return _dataProvider
						.GetGlobalExchangeOnlineTransportRuleTemplates()
						.Select(x => ToGlobalTransportRuleTemplate(x))
						.ToList();
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public List<GlobalExchangeOnlineTransportRuleTemplateForImport> GetGlobalTransportRuleTemplatesForImport(int itemId)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_GLOBAL_TRANSPORT_RULE_TEMPLATES_FOR_IMPORT"))
			{
				try
				{
					// Called only to make sure the organization exists; its value is discarded,
					// and a missing organization fails the request.
					GetOrganizationOrException(itemId);

					// Returns a light projection of Id, Name, Enabled and
					// UseAsDefaultForCustomers, leaving out the rule body.
					return _dataProvider
						.GetGlobalExchangeOnlineTransportRuleTemplates()
						.Select(x => new GlobalExchangeOnlineTransportRuleTemplateForImport
						{
							Id = x.Id,
							Name = x.Name,
							Enabled = x.Enabled,
							UseAsDefaultForCustomers = x.UseAsDefaultForCustomers
						})
						.ToList();
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public GlobalExchangeOnlineTransportRuleTemplate GetGlobalTransportRuleTemplate(int id)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_GLOBAL_TRANSPORT_RULE_TEMPLATE"))
			{
				try
				{
					var template = _dataProvider.GetGlobalExchangeOnlineTransportRuleTemplate(id);
					// A missing template gives null rather than an error.
					return template == null ? null : ToGlobalTransportRuleTemplate(template);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public int AddGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplate template)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ADD_GLOBAL_TRANSPORT_RULE_TEMPLATE"))
			{
				try
				{
					// Validation runs before mapping, so a template that fails the
					// tenant-independence check is never stored.
					EnsureGlobalTemplateIsTenantIndependent(template.Rule);

					var templateItem = ToGlobalTransportRuleTemplateDbModel(template);
					return _dataProvider.AddGlobalExchangeOnlineTransportRuleTemplate(templateItem);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}
		
		public void UpdateGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplate template)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_GLOBAL_TRANSPORT_RULE_TEMPLATE"))
			{
				try
				{
					// Same validation as when adding, so an update cannot bring in what an add
					// would reject.
					EnsureGlobalTemplateIsTenantIndependent(template.Rule);

					var templateItem = ToGlobalTransportRuleTemplateDbModel(template);
					_dataProvider.UpdateGlobalExchangeOnlineTransportRuleTemplate(templateItem);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public void DeleteGlobalTransportRuleTemplate(int id)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DELETE_GLOBAL_TRANSPORT_RULE_TEMPLATE"))
			{
				try
				{
					_dataProvider.DeleteGlobalExchangeOnlineTransportRuleTemplate(id);
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Works in two phases: all requested templates are loaded first, then the ones found are
		/// created as transport rules in a single call.
		/// </summary>
		public List<ImportGlobalExchangeOnlineTransportRuleResultItem> ImportGlobalTransportRuleTemplates(int itemId, int[] templateIds)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "IMPORT_GLOBAL_TRANSPORT_RULE_TEMPLATES"))
			{
				var results = new List<ImportGlobalExchangeOnlineTransportRuleResultItem>();
				var templatesToProcess = new List<GlobalExchangeOnlineTransportRuleTemplateDbModel>();

				// A null id array is treated as empty, which still runs the creation step with no
				// templates.
				foreach (var templateId in templateIds ?? Array.Empty<int>())
				{
					try
					{
						var templateItem = _dataProvider.GetGlobalExchangeOnlineTransportRuleTemplate(templateId);
						if (templateItem == null)
						{
							// Thrown only so the catch below records it the same way as a data
							// provider failure.
							throw new InvalidOperationException($"Global transport rule template with ID {templateId} was not found.");
						}

						templatesToProcess.Add(templateItem);
					}
					catch (Exception ex)
					{
						// A failed lookup becomes a result item and is logged, but the loop
						// continues; with ids 1, 2, 3 and 2 missing, 2 gets an error entry and 1
						// and 3 go on to creation.
						results.Add(new ImportGlobalExchangeOnlineTransportRuleResultItem
						{
							TemplateId = templateId,
							Error = ex.Message
						});
						// The exception returned by WriteError is not rethrown here, so one bad id
						// does not stop the import.
						_taskManager.WriteError(ex);
					}
				}

				try
				{
					// Creation results are appended after any lookup errors, keeping those errors
					// ahead of them in the list.
					results.AddRange(CreateTransportRulesFromGlobalTemplates(itemId, templatesToProcess));
				}
				catch (Exception ex)
				{
					// A failure of the creation step aborts the whole import, and the lookup
					// errors collected so far are not returned.
					throw _taskManager.WriteError(ex, "Error importing global transport rule templates.");
				}

				return results;
			}
		}
		
		#endregion
	}
}
