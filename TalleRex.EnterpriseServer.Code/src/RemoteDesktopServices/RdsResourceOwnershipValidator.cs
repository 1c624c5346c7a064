using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices
{
    /// <summary>
    /// The ownership checks of esRemoteDesktopServices: a collection, session host, service or account that a request
    /// names must belong to the organization the request is for, and the caller must have access to that organization
    /// (SecurityContext.CheckAccess). What belongs to no organization is for administrators only. The stored record
    /// decides, never the copy the caller sent; each Demand throws UnauthorizedAccessException when the check fails.
    /// </summary>
    public class RdsResourceOwnershipValidator : IRdsResourceOwnershipValidator
    {
        private readonly SecurityContext _securityContext;
        private readonly Defer<IRemoteDesktopServicesController> _rds;
        private readonly Defer<IOrganizationController> _organizationController;

        public RdsResourceOwnershipValidator(SecurityContext securityContext, Defer<IRemoteDesktopServicesController> rds,
            Defer<IOrganizationController> organizationController)
        {
            _securityContext = securityContext;
            _rds = rds;
            _organizationController = organizationController;
        }

        public void DemandRdsOrganizationAccess(int itemId)
        {
            if (itemId > 0)
            {
                _securityContext.CheckAccess(itemId);
            }
            else
            {
                _securityContext.CheckAccessAdmin();
            }
        }

        public void DemandRdsCollectionOwnership(int collectionId, int? itemId = null)
        {
            var collection = _rds.Value.GetRdsCollection(collectionId) ?? throw Denied($"RDS collection {collectionId}");
            if (itemId.HasValue && collection.ItemId != itemId.Value)
            {
                throw Denied($"RDS collection {collectionId}");
            }

            _securityContext.CheckAccess(collection.ItemId);
        }

        public void DemandRdsCollectionOwnership(int itemId, RdsCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (collection.Id > 0)
            {
                DemandRdsCollectionOwnership(collection.Id, itemId);
            }
            else
            {
                // A collection not stored yet is created in the request's organization.
                DemandRdsOrganizationAccess(itemId);
            }
        }

        public void DemandRdsCollectionOwnership(int itemId, string collectionName)
        {
            DemandRdsOrganizationAccess(itemId);
            if (!_rds.Value.GetOrganizationRdsCollections(itemId).Any(c => string.Equals(c.Name, collectionName, StringComparison.OrdinalIgnoreCase)))
            {
                throw Denied($"RDS collection '{collectionName}'");
            }
        }

        public void DemandRdsCollectionsOwnership(int itemId, IEnumerable<int> collectionIds)
        {
            DemandRdsOrganizationAccess(itemId);
            foreach (var collectionId in collectionIds ?? Enumerable.Empty<int>())
            {
                DemandRdsCollectionOwnership(collectionId, itemId);
            }
        }

        public void DemandRdsCollectionInPackage(int collectionId, int packageId)
        {
            DemandRdsCollectionOwnership(collectionId);
            var collection = _rds.Value.GetRdsCollection(collectionId);
            var organization = _organizationController.Value.GetOrganization(collection.ItemId);
            if (organization == null || organization.PackageId != packageId)
            {
                throw Denied($"RDS collection {collectionId} in space {packageId}");
            }
        }

        public void DemandRdsServerOwnership(int rdsServerId, int? itemId = null, int? collectionId = null)
        {
            var server = _rds.Value.GetRdsServer(rdsServerId) ?? throw Denied($"RDS server {rdsServerId}");
            if ((itemId.HasValue && server.ItemId != itemId) || (collectionId.HasValue && server.RdsCollectionId != collectionId))
            {
                throw Denied($"RDS server {rdsServerId}");
            }

            DemandRdsOrganizationAccess(server.ItemId ?? 0);
        }

        /// <summary>
        /// A server may join the organization when it is free or already the organization's own.
        /// </summary>
        public void DemandRdsServerAssignable(int rdsServerId, int itemId)
        {
            DemandRdsOrganizationAccess(itemId);
            var server = _rds.Value.GetRdsServer(rdsServerId) ?? throw Denied($"RDS server {rdsServerId}");
            if (server.ItemId.HasValue && server.ItemId.Value > 0 && server.ItemId.Value != itemId)
            {
                throw Denied($"RDS server {rdsServerId}");
            }
        }

        /// <summary>
        /// In an organization the host must be one of its session hosts, and the target carries that host's stored
        /// server and service; a host outside any organization is for administrators, as the caller names it.
        /// </summary>
        public RdsHostTarget DemandRdsHostOwnership(int? itemId, string hostName, int? serverId, int? azureServiceId)
        {
            if (!(itemId > 0))
            {
                _securityContext.CheckAccessAdmin();
                return new RdsHostTarget(itemId, hostName, serverId, azureServiceId);
            }

            _securityContext.CheckAccess(itemId.Value);
            var server = _rds.Value.GetOrganizationRdsServers(itemId.Value)
                .FirstOrDefault(s => SameHost(s.FqdName, hostName) || SameHost(s.Name, hostName))
                ?? throw Denied($"RDS host '{hostName}'");

            return new RdsHostTarget(itemId, string.IsNullOrEmpty(server.FqdName) ? hostName : server.FqdName,
                server.ServerId ?? serverId, server.AzureServiceId ?? azureServiceId);
        }

        public void DemandRdsServiceOwnership(int itemId, int? serverId, int? azureServiceId)
        {
            if (itemId <= 0)
            {
                _securityContext.CheckAccessAdmin();
                return;
            }

            _securityContext.CheckAccess(itemId);
            if (azureServiceId.HasValue && !_rds.Value.GetAzureServicesByItemId(itemId).Any(s => s.ServiceId == azureServiceId.Value))
            {
                throw Denied($"service {azureServiceId}");
            }

            if (serverId.HasValue && !_rds.Value.GetOrganizationRdsServers(itemId).Any(s => s.ServerId == serverId.Value))
            {
                throw Denied($"server {serverId}");
            }
        }

        public RdsMessageRecipient[] DemandRdsMessageRecipientsOwnership(int itemId, int rdsCollectionId, RdsMessageRecipient[] recipients)
        {
            DemandRdsCollectionOwnership(rdsCollectionId, itemId);
            return recipients ?? Array.Empty<RdsMessageRecipient>();
        }

        public void DemandOrganizationAccountOwnership(int accountId, int? itemId = null)
        {
            _securityContext.CheckAccessToExchangeAccount(accountId);
            if (itemId.HasValue)
            {
                _securityContext.CheckAccountBelongsToOrganization(accountId, itemId.Value);
            }
        }

        /// <summary>
        /// Each user must be an account of the collection's organization.
        /// </summary>
        public void DemandOrganizationAccountsInRdsCollection(int collectionId, IEnumerable<OrganizationUser> users)
        {
            var collection = _rds.Value.GetRdsCollection(collectionId) ?? throw Denied($"RDS collection {collectionId}");
            _securityContext.CheckAccess(collection.ItemId);
            foreach (var user in users ?? Enumerable.Empty<OrganizationUser>())
            {
                if (user == null || !_securityContext.AccountBelongsToOrganization(user.AccountId, collection.ItemId))
                {
                    throw Denied($"account {user?.AccountId}");
                }
            }
        }

        /// <summary>
        /// Only an active package of an active source may be installed.
        /// </summary>
        public void DemandChocoPackagesInstallable(IEnumerable<int> packageIds)
        {
            foreach (var packageId in packageIds ?? Enumerable.Empty<int>())
            {
                var package = _rds.Value.GetChocoPackage(packageId);
                var source = package == null ? null : _rds.Value.GetChocoSource(package.SourceId);
                if (package == null || package.Status != ChocoPackageStatus.Active || source == null || source.Status != (int)ChocoSourceStatus.Active)
                {
                    throw new UnauthorizedAccessException($"Chocolatey package {packageId} is not available for installation.");
                }
            }
        }

        private static bool SameHost(string name, string hostName)
            => !string.IsNullOrEmpty(name) && string.Equals(name.Trim().TrimEnd('.'), (hostName ?? string.Empty).Trim().TrimEnd('.'), StringComparison.OrdinalIgnoreCase);

        private static UnauthorizedAccessException Denied(string what)
            => new UnauthorizedAccessException($"Access denied to {what}.");
    }
}
