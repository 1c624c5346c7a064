/*
 * Forwards requests for one hosted organization to its Exchange Online server proxy: transport
 * rules, dynamic distribution groups, rights management templates, message encryption settings and
 * data classifications. Every public method takes the same path: open a task, resolve the
 * organization from itemId, build credentials from its default domain, pick a proxy from its
 * package, make one remote call, then close the task in finally. Any exception, including the
 * deliberate one for a missing organization, goes to the task manager's WriteError, and what that
 * returns is thrown. Only the transport rule update, remove, enable and disable methods also write
 * to the local database, and only after the remote call returns true.
 */
namespace TalleRex.EnterpriseServer
{
    using TalleRex.Core;
    using TalleRex.Core.Common.HostedSolution;
    using TalleRex.Core.Common.Providers;
    using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
    using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
    using TalleRex.CoreEsToServerProxy.Proxy;
    using TalleRex.EnterpriseServer.Code.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Update exchange online transport rule
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="rule">Updated transport rule object</param>
        /// <returns>true/false</returns>
        public bool UpdateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
        {
            // Starts a task under the EXCHANGE_ONLINE source. The finally block below closes it on
            // every exit path, whether a normal return or an exception, so each StartTask here is
            // paired with exactly one CompleteTask; adding an early return outside the try would
            // break that pairing.
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_TRANSPORT_RULE");

            try
            {
                // Resolves the organization record for itemId. Its DefaultDomain becomes the
                // tenant identity for the remote call and its PackageId selects which server proxy
                // handles the request.
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    // The missing organization is raised inside the try, so it is caught by the
                    // catch below and passed through WriteError like any remote failure, and the
                    // task is still completed.
                    throw new NullReferenceException("Organization not found");
                }

                // Only the tenant principal name is filled in; the default domain of the
                // organization is what identifies the tenant to the remote service.
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // GetMosServiceId turns the package id into a service id, and
                // GetExchangeOnlineServer returns the proxy for that service and item. The rule
                // object is sent as received, with no checks on its fields here.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateTransportRule(credentials, rule);

                // The local association row is written only when the remote update returns true;
                // on false the database is left as it was and false goes back to the caller.
                if (result)
                {
                    // Mirrors the rule into local storage with its name, priority and enabled
                    // flag, using the rule's Id as IdentityGuid and marking it IsO365. The remote
                    // change is already applied by this point, so if this call throws, the
                    // exception still reaches the catch block while the rule stays changed
                    // remotely.
                    ExchangeCommonHelper.UpdateAssociationTransportRule(
                        new ExchangeTransportRuleDbModel()
                        {
                            ItemID = itemId,
                            Name = rule.Name,
                            Priority = rule.Priority,
                            Enabled = rule.Enabled,
                            IdentityGuid = rule.Id,
                            IsO365 = true
                        },
                        _taskManager,
                        _dataProvider);

                }

                // True here means the remote update and the local write both finished without an
                // exception.
                return result;
            }
            catch (Exception ex)
            {
                // The original exception is handed to WriteError, and whatever WriteError returns
                // is what the caller sees thrown.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Runs after the return above and after the throw from the catch, so the task
                // opened at the start is completed once per call in every case.
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Remove exchange online transport rule
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Transport rule identity</param>
        /// <returns>true/false</returns>
        public bool RemoveTransportRule(int itemId, string identity)
        {
            // Opens a separate task for deletion; the same start, try, catch and finally shape as
            // the update method keeps the task paired with its CompleteTask.
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "DELETE_TRANSPORT_RULE");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // The identity string is passed straight to the remote removal; no lookup confirms
                // the rule exists before the call.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveTransportRule(credentials, identity);

                if (result)
                {
                    // The local association is removed by item id and identity only after the
                    // remote removal returns true, so a failed remote delete leaves the local row
                    // in place.
                    ExchangeCommonHelper.RemoveAssociationTransportRule(itemId, identity, _taskManager, _dataProvider);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Enable exchange online transport rule
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Transport rule identity</param>
        /// <returns>true/false</returns>
        public bool EnableTransportRule(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "ENABLE_TRANSPORT_RULE");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Enabling is a single remote call by identity; the rule's other settings are not
                // sent.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).EnableTransportRule(credentials, identity);

                if (result)
                {
                    // Only the enabled flag of the local row is set, to true, and the row is
                    // picked by identity alone, without the item id; name and priority stay as
                    // they were.
                    ExchangeCommonHelper.UpdateAssociationTransportRuleEnabledFieldOnly(identity, true, _taskManager, _dataProvider);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Disable exchange online transport rule
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Transport rule identity</param>
        /// <returns>true/false</returns>
        public bool DisableTransportRule(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "DISABLE_TRANSPORT_RULE");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Mirrors EnableTransportRule with the opposite remote call.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).DisableTransportRule(credentials, identity);

                if (result)
                {
                    // Same local write as in EnableTransportRule but with false; a false remote
                    // result skips it and leaves the stored flag unchanged.
                    ExchangeCommonHelper.UpdateAssociationTransportRuleEnabledFieldOnly(identity, false, _taskManager, _dataProvider);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Move exchange online transport rule
        /// </summary>
        /// <param name="itemId">Organization</param>
        /// <param name="identity">Transport rule identity</param>
        /// <param name="moveDown">Move down</param>
        /// <returns>True/false</returns>
        public bool MoveTransportRule(int itemId, string identity, bool moveDown)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "MOVE_TRANSPORT_RULE");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Target priority for the final remote update. It keeps its starting value of 0
                // when the lookup below finds no rule, so in that case priority 0 is sent for the
                // given identity.
                var minPriority = 0;

                // One proxy instance is kept so that the lookup and the priority update go through
                // the same server for this organization.
                MicrosoftOnlineServices mos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                // Reads the rule's current state by identity from the remote service and keeps
                // only the first match; the false argument is passed through as is.
                var item = mos.GetTransportRules(credentials, identity, false).FirstOrDefault();

                if (item != null)
                {
                    // The lowest and highest priorities come from the local association records
                    // for this organization, while the rule's own priority came from the remote
                    // service; the boundary checks below compare the remote value against these
                    // local bounds.
                    var priorities = ExchangeCommonHelper.GetTransportRulesMinMaxPriority(itemId, true, _taskManager.Value, _dataProvider.Value);

                    if (!moveDown)
                    {
                        // Moving up lowers the number. Example: a rule at priority 3 with a local
                        // minimum of 0 gets target 2; a rule already at 0 matches the minimum and
                        // the method returns true without any remote call.
                        if (item.Priority == priorities.MinPriority)
                        {
                            // Returning from inside the try still runs the finally block, so the
                            // task is completed even though no update is sent.
                            return true;
                        }

                        minPriority = item.Priority - 1;
                    }
                    else
                    {
                        // Moving down raises the number. Example: a rule at priority 3 with a
                        // local maximum of 5 gets target 4; a rule at 5 returns true and nothing
                        // is sent.
                        if (item.Priority == priorities.MaxPriority)
                        {
                            return true;
                        }

                        minPriority = item.Priority + 1;
                    }
                }

                // Only this rule's new priority is sent; no other rule is changed here, and the
                // local association rows are not updated after the move.
                return mos.UpdateTransportRulePriority(credentials, identity, minPriority);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }


        /// <summary>
        /// Get exchange online distribution groups
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <returns>Dynamic distribution group list</returns>
        public List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUPS");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // A null identity is passed here, whereas
                // GetExchangeOnlineDynamicDistributionGroup passes a real identity to the same
                // proxy method and keeps only its first result.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetExchangeOnlineDynamicDistributionGroups(credentials, null);

                // Copies the proxy's returned sequence into a new List for the caller.
                return result.ToList();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Create exchange online dynamic distribution group
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Dynamic distribution group object</param>
        /// <returns>Result of the creation</returns>
        public string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "CREATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // The proxy's string result is returned unchanged, and no local record is written
                // for the new group, unlike the transport rule methods.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateExchangeOnlineDynamicDistributionGroup(credentials, group);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update exchange online dynamic distribution group
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Updated dynamic distribution group object</param>
        /// <returns>True/false</returns>
        public bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Dynamic group changes are not mirrored to the local database; the remote boolean
                // is the whole result.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateExchangeOnlineDynamicDistributionGroup(credentials, group);

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get exchange online dynamic distribution group
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>Dynamic distribution group object</returns>
        public ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Reuses the list call with a specific identity instead of a dedicated
                // single-group call.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetExchangeOnlineDynamicDistributionGroups(credentials, identity);
                // FirstOrDefault gives null when nothing matches the identity, so callers receive
                // null rather than an exception for an unknown group.
                return result.FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Remove exchange online dynamic distribution group
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>True/false</returns>
        public bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "REMOVE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Removal is only remote; no local cleanup follows, so the result is returned as
                // the proxy gave it.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveExchangeOnlineDynamicDistributionGroup(credentials, identity);

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get exchange online dynamic distribution group details
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>Mailtip details for distribution group</returns>
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Pure pass-through: the mail tip settings object comes back from the proxy
                // without any change here.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDynamicDistributionGroupMailTip(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update exchange online dynamic distribution group mailTips
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Updated dynamic distribution group mailTips object</param>
        /// <returns>True/false</returns>
        public bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // The mail tip object is sent whole; which fields the remote side applies is left
                // to the proxy.
                var result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateDynamicDistributionGroupMailTip(credentials, group);

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get dynamic distribution group delivery management details
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>Delivery management details for distribution group</returns>
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Delivery management settings for the group are read through the same
                // organization, credential and proxy resolution as every other method.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDynamicDistributionGroupDeliveryManagement(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update dynamic distribution group delivery management
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Updated dynamic distribution group delivery management object</param>
        /// <returns>True/false</returns>
        public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Returns the proxy's boolean directly; a false result is not logged as an error
                // because only exceptions reach WriteError.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateDynamicDistributionGroupDeliveryManagement(credentials, group);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get exchange online dynamic distribution group delegation details
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>Delegation details for distribution group</returns>
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELEGATION");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Delegation details are fetched by group identity and returned unchanged.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDynamicDistributionGroupDelegation(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update dynamic distribution group delegation
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Updated dynamic distribution group delegation object</param>
        /// <returns>True/false</returns>
        public bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // The delegation object is passed on whole and the remote result is returned as
                // is, with nothing stored locally.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateDynamicDistributionGroupDelegation(credentials, group);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get dynamic distribution group message approval details
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>Message approval details for distribution group</returns>
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MESSAGE_APPROVAL");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Message approval settings are read by identity and returned exactly as the proxy
                // gives them.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDynamicDistributionGroupMessageApproval(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Update dynamic distribution group message approval
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Updated dynamic distribution group message approval object</param>
        /// <returns>True/false</returns>
        public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MESSAGE_APPROVAL");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Sends the approval settings and returns the remote boolean; no local state
                // changes.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateDynamicDistributionGroupMessageApproval(credentials, group);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get dynamic distribution group email options details
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="identity">Dynamic distribution group identity</param>
        /// <returns>Email options details for distribution group</returns>
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_EMAIL_OPTIONS");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Email options are read by identity through the organization's proxy and returned
                // unchanged.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDynamicDistributionGroupEmailOptions(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }


        /// <summary>
        /// Update dynamic distribution group email options
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <param name="group">Updated dynamic distribution group email options object</param>
        /// <returns>True/false</returns>
        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_EMAIL_OPTIONS");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Sends the email options object and returns the remote result; a thrown exception
                // is routed through WriteError like the rest.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateDynamicDistributionGroupEmailOptions(credentials, group);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get Information Rights Management (IRM) templates
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <returns>IRM templates list</returns>
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId)
        {
            // This task also receives itemId as a third argument, which the methods above do not
            // pass.
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_RMS_TEMPLATE",
                itemId);

            try
            {
                // Uses this class's own GetOrganization instead of the organization controller,
                // and reads DefaultDomain and PackageId from its result directly.
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // The proxy call takes only credentials, so the templates are requested for the
                // whole tenant and copied into a new List.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetRMSTemplate(credentials).ToList();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get Office 365 Message Encryption (OME) configuration
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <returns>OME configuration list</returns>
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId)
        {
            // Same shape as GetRMSTemplate: the task gets itemId as an extra argument and the
            // organization comes from this class's GetOrganization.
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_OME_CONFIGURATION",
                itemId);

            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Encryption configurations are requested with credentials only and materialized
                // into a List before the task is completed in finally.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetOMEConfiguration(credentials).ToList();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get Data Classification
        /// </summary>
        /// <param name="itemId">Organization Id</param>
        /// <returns>Data classification list</returns>
        public List<ExchangeOnlineDataClassification> GetDataClassification(int itemId)
        {
            // Starts the data classification task with itemId attached, matching the other two
            // tenant-wide readers.
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_DATA_CLASSIFICATION",
                itemId);

            try
            {
                var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
                // Classifications are fetched for the tenant as a whole, with no identity filter,
                // and returned as a new List.
                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetDataClassification(credentials).ToList();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Completes the task after the return value is computed or the WriteError result
                // is thrown, closing the last of this class's task pairs.
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
