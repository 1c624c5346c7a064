/*
 * Declares ownership and access demands for remote desktop resources: organisations, collections,
 * servers, hosts, services, message recipients, organisation accounts and choco packages. Most
 * members return void, so callers get no result to check. DemandRdsHostOwnership and
 * DemandRdsMessageRecipientsOwnership return values instead.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices
{
    public interface IRdsResourceOwnershipValidator
    {
        void DemandRdsOrganizationAccess(int itemId);
        /// <summary>
        /// Four collection-ownership overloads exist. This one takes a collection id with an
        /// optional itemId that defaults to null, and the other three take an item id first.
        /// </summary>
        void DemandRdsCollectionOwnership(int collectionId, int? itemId = null);
        void DemandRdsCollectionOwnership(int itemId, RdsCollection collection);
        void DemandRdsCollectionOwnership(int itemId, string collectionName);
        void DemandRdsCollectionsOwnership(int itemId, IEnumerable<int> collectionIds);
        void DemandRdsCollectionInPackage(int collectionId, int packageId);
        /// <summary>
        /// itemId and collectionId are both optional and default to null, so a one-argument call
        /// passes only the server id.
        /// </summary>
        void DemandRdsServerOwnership(int rdsServerId, int? itemId = null, int? collectionId = null);
        void DemandRdsServerAssignable(int rdsServerId, int itemId);
        /// <summary>
        /// Returns an RdsHostTarget. itemId, serverId and azureServiceId are all nullable, so
        /// callers may leave any of them null.
        /// </summary>
        RdsHostTarget DemandRdsHostOwnership(int? itemId, string hostName, int? serverId, int? azureServiceId);
        void DemandRdsServiceOwnership(int itemId, int? serverId, int? azureServiceId);
        /// <summary>
        /// Takes an array of RdsMessageRecipient and returns an array of the same type.
        /// </summary>
        RdsMessageRecipient[] DemandRdsMessageRecipientsOwnership(int itemId, int rdsCollectionId, RdsMessageRecipient[] recipients);
        void DemandOrganizationAccountOwnership(int accountId, int? itemId = null);
        void DemandOrganizationAccountsInRdsCollection(int collectionId, IEnumerable<OrganizationUser> users);
        void DemandChocoPackagesInstallable(IEnumerable<int> packageIds);
    }
}
