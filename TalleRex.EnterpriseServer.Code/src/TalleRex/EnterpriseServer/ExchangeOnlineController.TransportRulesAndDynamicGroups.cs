/*
 * Runs transport-rule and dynamic-distribution-group operations against an organization's Exchange
 * Online tenant, and wraps each one as a logged task. Every method takes the same path: it opens a
 * task, loads the organization for the item id, and builds credentials whose tenant principal name
 * is the organization's default domain. It then picks the service id from the organization's
 * package and forwards the request to the provider that GetExchangeOnlineServer returns. The
 * transport-rule methods also copy the provider's result into locally stored rule associations
 * through ExchangeCommonHelper; the dynamic-group methods keep no local record. Any exception is
 * passed to TaskManager.WriteError, whatever it returns is thrown, and the finally block closes
 * the task on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {
        /// <summary>
        /// Returns every transport rule of the organization's tenant, sorted by ascending priority,
        /// and refreshes the local associations from that list. getOnlyBasicInfo defaults to true
        /// here, unlike GetTransportRule and MoveTransportRule, which ask for full rule data.
        /// </summary>
        public static List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            // StartTask sits before the try, so the CompleteTask in finally only runs once a task
            // has been opened. Every method below uses the same arrangement.
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_TRANSPORT_RULES");

            try
            {
                // The organization supplies both the tenant identity (DefaultDomain) and the
                // package used to choose the service, so nothing can go ahead without it.
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    // This exception is caught just below like any other, so a missing
                    // organization is logged through TaskManager.WriteError rather than escaping
                    // unlogged.
                    throw new NullReferenceException("Organization not found");
                }

                // Only TenantPrincipalName is set; the provider is expected to identify the tenant
                // from the organization's default domain alone.
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                // The service id comes from the organization's package, so organizations in
                // different packages can be routed to different Exchange Online service instances.
                int mosServiceId = GetMosServiceId(org.PackageId);

                // A null identity asks for the rules without narrowing them to one rule, which is
                // what GetTransportRule does with the same call. OrderBy sorts ascending, so
                // priorities 2, 0, 1 come back as 0, 1, 2. ToList materializes the sequence once,
                // so the same list is both stored and returned.
                List<ExchangeOnlineTransportRule> transportRules = GetExchangeOnlineServer(mosServiceId, itemId).GetTransportRules(credentials, null, getOnlyBasicInfo).OrderBy(o => o.Priority).ToList();
                // Every fetched rule becomes a local model flagged IsO365, keyed by the provider's
                // rule Id, and the whole set is passed in a single call together with the literal
                // true argument. This runs before the return, so the local copy reflects the list
                // the caller receives.
                ExchangeCommonHelper.AssociateTransportRules(itemId, transportRules.Select(x => new ExchangeTransportRuleDbModel
                {
                    ItemID = itemId,
                    IdentityGuid = x.Id,
                    Name = x.Name,
                    Priority = x.Priority,
                    Enabled = x.Enabled,
                    IsO365 = true
                }).ToList(), true);
                return transportRules;
            }
            catch (Exception ex)
            {
                // WriteError gets the original exception, and whatever it returns is what the
                // caller sees thrown.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                // Runs on success, on the early returns in MoveTransportRule and on failure, so
                // every task opened above is closed.
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Fetches a single rule by identity, with full details by default, and refreshes that
        /// rule's local association when it is found. It returns null when the provider yields no
        /// match.
        /// </summary>
        public static ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                // The provider call returns a sequence even when it is filtered by identity, so
                // FirstOrDefault takes the first match, or null if there is none.
                ExchangeOnlineTransportRule rule = GetExchangeOnlineServer(mosServiceId, itemId).GetTransportRules(credentials, identity, getOnlyBasicInfo).FirstOrDefault();
                // The local association is only updated for a rule that was actually returned. A
                // missing rule leaves the stored data untouched and the method simply returns
                // null.
                if (rule != null)
                {
                    // The model carries the provider's values for name, priority and enabled
                    // state, plus IdentityGuid from rule.Id, so the stored row follows whatever
                    // the tenant reports.
                    ExchangeCommonHelper.UpdateAssociationTransportRule(new ExchangeTransportRuleDbModel
                    {
                        ItemID = itemId,
                        Name = rule.Name,
                        Priority = rule.Priority,
                        Enabled = rule.Enabled,
                        IdentityGuid = rule.Id,
                        IsO365 = true
                    });
                }

                return rule;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates a rule in the tenant and records a local association for it. It returns the
        /// identifier produced by the provider, which may be null or blank.
        /// </summary>
        public static string CreateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                // The rule's identity is taken from this return value, not from rule.Id, because
                // the provider assigns it on creation.
                string ruleId = GetExchangeOnlineServer(mosServiceId, itemId).CreateTransportRule(credentials, rule);

                // A null, empty or whitespace-only id is treated as "nothing created", so no
                // association is added and that value is returned as-is to the caller.
                if (!String.IsNullOrWhiteSpace(ruleId))
                {
                    // The new id is passed separately, as the first argument, and the model leaves
                    // IdentityGuid unset. Name, priority and enabled state come from the rule the
                    // caller supplied, not from a re-read of the tenant.
                    ExchangeCommonHelper.AddAssociationTransportRule(ruleId, new ExchangeTransportRuleDbModel
                    {
                        ItemID = itemId,
                        Name = rule.Name,
                        Priority = rule.Priority,
                        Enabled = rule.Enabled,
                        IsO365 = true
                    });
                }

                return ruleId;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Pushes the caller's rule to the tenant and mirrors its name, priority and enabled state
        /// locally, but only when the provider reports success.
        /// </summary>
        public static bool UpdateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                // The provider's boolean is the method's result. On false, no local change is
                // made, which keeps the store from recording an edit the tenant refused.
                bool result = GetExchangeOnlineServer(mosServiceId, itemId).UpdateTransportRule(credentials, rule);

                if (result)
                {
                    // Unlike CreateTransportRule, IdentityGuid is set from rule.Id here, so the
                    // caller's rule must carry the existing identity for the stored row to match.
                    ExchangeCommonHelper.UpdateAssociationTransportRule(new ExchangeTransportRuleDbModel
                    {
                        ItemID = itemId,
                        Name = rule.Name,
                        Priority = rule.Priority,
                        Enabled = rule.Enabled,
                        IdentityGuid = rule.Id,
                        IsO365 = true
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Deletes the rule in the tenant first, and only drops its local association after the
        /// provider confirms the deletion.
        /// </summary>
        public static bool RemoveTransportRule(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "DELETE_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                // If the provider throws, the catch logs the error and the local association is
                // left in place, because the removal below is never reached.
                bool result = GetExchangeOnlineServer(mosServiceId, itemId).RemoveTransportRule(credentials, identity);

                if (result)
                {
                    // The association is removed by item id and the same identity string that was
                    // sent to the provider.
                    ExchangeCommonHelper.RemoveAssociationTransportRule(itemId, identity);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Turns on the rule in the tenant and, on success, changes only the stored enabled flag.
        /// Name and priority are left as they are.
        /// </summary>
        public static bool EnableTransportRule(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "ENABLE_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                bool result = GetExchangeOnlineServer(mosServiceId, itemId).EnableTransportRule(credentials, identity);
                if (result)
                {
                    // This helper is keyed by identity alone, without the item id, and writes true
                    // to mirror the provider's new state.
                    ExchangeCommonHelper.UpdateAssociationTransportRuleEnabledFieldOnly(identity, true);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Mirror of EnableTransportRule: it turns off the rule in the tenant and, on success, sets
        /// only the stored enabled flag to false.
        /// </summary>
        public static bool DisableTransportRule(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "DISABLE_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                bool result = GetExchangeOnlineServer(mosServiceId, itemId).DisableTransportRule(credentials, identity);
                if (result)
                {
                    // Keyed by identity alone, like the enable path. Nothing is written when the
                    // provider returns false.
                    ExchangeCommonHelper.UpdateAssociationTransportRuleEnabledFieldOnly(identity, false);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Moves a rule one step up (moveDown false) or down (moveDown true) in priority order. It
        /// works out the neighbouring priority, then asks the provider to apply it.
        /// </summary>
        public static bool MoveTransportRule(int itemId, string identity, bool moveDown)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "MOVE_TRANSPORT_RULE");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                // Holds the target priority; it is only given a new value when the rule is found
                // below.
                int newPriority = 0;
                int mosServiceId = GetMosServiceId(org.PackageId);

                // The provider is kept in a local variable because this method makes two calls on
                // it: one to read the rule and one to change its priority.
                var exchangeOnlineServices = GetExchangeOnlineServer(mosServiceId, itemId);

                // Full rule data is requested (getOnlyBasicInfo false) so the current Priority is
                // read from the tenant rather than from the local store.
                ExchangeOnlineTransportRule rule = exchangeOnlineServices.GetTransportRules(credentials, identity, false).FirstOrDefault();
                if (rule != null)
                {
                    // The bounds come from the local associations that the Get and Update methods
                    // above keep in sync, so they are only as current as the last refresh.
                    var minmaxPriorityEntity = ExchangeCommonHelper.GetTransportRulesMinMaxPriority(itemId, true);

                    // Moving up lowers the number, since GetTransportRules sorts ascending and the
                    // lowest value comes first.
                    if (!moveDown)
                    {
                        // A rule already at the smallest stored priority cannot go higher. True is
                        // returned without calling the provider, and finally still completes the
                        // task.
                        if (rule.Priority == minmaxPriorityEntity.MinPriority)
                        {
                            return true;
                        }
                        // Example: with priorities 0 to 4, a rule at 3 moving up gets 2.
                        newPriority = rule.Priority - 1;
                    }
                    else
                    {
                        // Likewise, a rule already at the largest stored priority cannot go lower,
                        // so the method reports success with no change.
                        if (rule.Priority == minmaxPriorityEntity.MaxPriority)
                        {
                            return true;
                        }
                        // Example: with priorities 0 to 4, a rule at 3 moving down gets 4.
                        newPriority = rule.Priority + 1;
                    }
                }

                // The provider's result is returned directly, and no local association is updated
                // here. The new priority shows up locally after a later GetTransportRules or
                // GetTransportRule call.
                return exchangeOnlineServices.UpdateTransportRulePriority(credentials, identity, newPriority);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Lists the tenant's dynamic distribution groups, passing a null identity so the provider
        /// does not narrow the result to one group. Nothing is stored locally.
        /// </summary>
        public static List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUPS");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                // ToList materializes the provider's sequence before the finally block closes the
                // task.
                return GetExchangeOnlineServer(mosServiceId, itemId).GetExchangeOnlineDynamicDistributionGroups(credentials, null).ToList();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates a dynamic distribution group in the tenant and returns the provider's result
        /// string unchanged. No local association is kept, unlike transport rules.
        /// </summary>
        public static string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).CreateExchangeOnlineDynamicDistributionGroup(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Sends the caller's dynamic group settings to the tenant and returns the provider's
        /// success flag without any local bookkeeping.
        /// </summary>
        public static bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).UpdateExchangeOnlineDynamicDistributionGroup(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Fetches one dynamic distribution group by identity, using the same provider call as the
        /// list method above. FirstOrDefault returns null when nothing matches.
        /// </summary>
        public static ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).GetExchangeOnlineDynamicDistributionGroups(credentials, identity).FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Deletes a dynamic distribution group in the tenant. The provider's boolean is returned
        /// directly, since there is no local record to clean up.
        /// </summary>
        public static bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "REMOVE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).RemoveExchangeOnlineDynamicDistributionGroup(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the mail-tip settings of one dynamic group from the tenant, with the same
        /// organization and credential setup as every other method here.
        /// </summary>
        public static ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).GetDynamicDistributionGroupMailTip(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes mail-tip settings for a dynamic group. The parameter object is forwarded
        /// unchanged and must identify the group itself, because no separate identity is passed.
        /// </summary>
        public static bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).UpdateDynamicDistributionGroupMailTip(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the delivery-management settings of one dynamic group by identity and returns the
        /// provider's object unchanged.
        /// </summary>
        public static ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).GetDynamicDistributionGroupDeliveryManagement(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes delivery-management settings. As with the other update methods, the group object
        /// alone carries the target identity and the new values.
        /// </summary>
        public static bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).UpdateDynamicDistributionGroupDeliveryManagement(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the delegation settings of one dynamic group by identity and passes the provider's
        /// result straight through.
        /// </summary>
        public static ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELEGATION");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).GetDynamicDistributionGroupDelegation(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes delegation settings for a dynamic group and returns the provider's success flag,
        /// with no local state involved.
        /// </summary>
        public static bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).UpdateDynamicDistributionGroupDelegation(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the message-approval settings of one dynamic group by identity. Any provider
        /// failure is logged through WriteError and then thrown.
        /// </summary>
        public static ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MESSAGE_APPROVAL");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).GetDynamicDistributionGroupMessageApproval(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes message-approval settings. The whole settings object is handed to the provider,
        /// so any field it carries may be applied.
        /// </summary>
        public static bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MESSAGE_APPROVAL");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).UpdateDynamicDistributionGroupMessageApproval(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reads the email-option settings of one dynamic group by identity and returns the
        /// provider's object as-is.
        /// </summary>
        public static ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_EMAIL_OPTIONS");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).GetDynamicDistributionGroupEmailOptions(credentials, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes email-option settings for a dynamic group and returns the provider's boolean.
        /// Like every dynamic-group method here, it updates only the tenant.
        /// </summary>
        public static bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_EMAIL_OPTIONS");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int mosServiceId = GetMosServiceId(org.PackageId);

                return GetExchangeOnlineServer(mosServiceId, itemId).UpdateDynamicDistributionGroupEmailOptions(credentials, group);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
    }
}
