/*
 * Lists, reads, creates, updates and removes retention policies in an organization's Exchange
 * Online tenant. Each method resolves the organization from itemId and calls the server picked by
 * its package, with the default domain as tenant principal name. Reads run directly. Create,
 * update and remove run inside a task that records errors through WriteError and is completed in
 * finally.
 */
using System.Linq;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.CoreEnterpriseServer.Base.Common.Filtering;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {
        public ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
            var retentionPolicies = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetRetentionPolicies(credentials);
            // TotalCount is the number of policies before the filter runs; Items is the filtered
            // page starting at startRow, at most maximumRows long. For 12 policies, startRow 10
            // and maximumRows 5, Items holds at most 2.
            return new ExchangeOnlineRetentionPoliciesPaged()
            {
                TotalCount = retentionPolicies.Count(),
                Items = retentionPolicies
                .ApplyFilter(filterColumn, filterValue)
                .Skip(startRow)
                .Take(maximumRows)
                .ToList()
            };
        }

        public ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity)
        {
            var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials {TenantPrincipalName = org.DefaultDomain};
            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetRetentionPolicy(credentials, identity);
        }

        public void CreateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
        {
            // Because the task starts before the lookup, a missing organization is also written
            // through WriteError, and the task is still completed.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_RETENTION_POLICY", itemId);
	        try
	        {
	            var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials {TenantPrincipalName = org.DefaultDomain};
	            GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateRetentionPolicy(credentials, policy);
	        }
	        catch (System.Exception ex)
	        {
		        // The result of WriteError is thrown, so callers still receive the failure.
		        throw _taskManager.Value.WriteError(ex);
	        }
	        finally
	        {
		        _taskManager.Value.CompleteTask();
	        }
        }

        /// <summary>
        /// The policy object itself carries what to update; unlike RemoveRetentionPolicy, no
        /// separate identity is passed.
        /// </summary>
        public void UpdateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_RETENTION_POLICY", itemId);
	        try
	        {
	            var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
	            GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateRetentionPolicy(credentials, policy);
	        }
	        catch (System.Exception ex)
	        {
		        throw _taskManager.Value.WriteError(ex);
	        }
	        finally
	        {
		        _taskManager.Value.CompleteTask();
	        }
        }

        public void RemoveRetentionPolicy(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "REMOVE_RETENTION_POLICY", itemId);
	        try
	        {
	            var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };
	            GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveRetentionPolicy(credentials, identity);
	        }
	        catch (System.Exception ex)
	        {
		        throw _taskManager.Value.WriteError(ex);
	        }
	        finally
	        {
		        _taskManager.Value.CompleteTask();
	        }
        }
    }
}
