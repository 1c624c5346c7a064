using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    public class ServerInfo
    {
        public int ServerId { get; set; }
        public string ServerName { get; set; }
        public string ServerUrl { get; set; }
        public string Password { get; set; }
        public string Comments { get; set; }
        public bool VirtualServer { get; set; }
        public string InstantDomainAlias { get; set; }
        public int PrimaryGroupId { get; set; }
        public string ADRootDomain { get; set; }
        public string ADUsername { get; set; }
        public string ADPassword { get; set; }
        public bool ADEnabled { get; set; }
        public string ADAuthenticationType { get; set; }
        public string DatabaseVersion { get; set; }
        public DateTime DatabaseDate { get; set; }
        public string DatabaseError { get; set; }
        // The Servers columns of Migrations 2224 and 2230, which Proxy.ForServer hands to the server agent.
        public string ADDomainControllers { get; set; }
        public string ADPrimaryDomainController { get; set; }
        public bool ADSslEnabled { get; set; }
    }

    public class ServiceInfo
    {
        public int ServiceId { get; set; }
        public int ServerId { get; set; }
        public int ProviderId { get; set; }
        public string ServiceName { get; set; }
        public string ServerName { get; set; }
        public string Comments { get; set; }
        public int ServiceQuotaValue { get; set; }
        public int ClusterId { get; set; }
        // Columns of GetServicesByServerId (TalleRex's GetServicesByServerIdReturnModel), which the portal's menu reads.
        public string GroupName { get; set; }
        public string ProviderName { get; set; }
    }

    public class ProviderInfo
    {
        public int ProviderId { get; set; }
        public int GroupId { get; set; }
        public string ProviderName { get; set; }
        public string DisplayName { get; set; }
        public string ProviderType { get; set; }
        public string EditorControl { get; set; }
    }

    public class ResourceGroupInfo
    {
        // The ResourceGroups columns (GetResourceGroup): GroupController names the class that backs up and imports the group's items.
        public int GroupId { get; set; }
        public int GroupOrder { get; set; }
        public string GroupName { get; set; }
        public string GroupController { get; set; }
    }

    public class IPAddressInfo
    {
        public int AddressId { get; set; }
        public IPAddressPool Pool { get; set; }
        public int ServerId { get; set; }
        public string ServerName { get; set; }
        public string ExternalIP { get; set; }
        public string InternalIP { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGateway { get; set; }
        public string Comments { get; set; }
        public int PackageId { get; set; }
        public string PackageName { get; set; }
        public string Username { get; set; }
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public string LocationName { get; set; }
        // The IPAddresses.PoolID column GetIPAddressesPaged returns (Pool is not filled from it).
        public int PoolId { get; set; }
    }

    public class IPAddressesPaged
    {
        public int Count { get; set; }
        public IPAddressInfo[] Items { get; set; }
    }

    public class ClusterInfo
    {
        // The Clusters columns that GetClusters returns and AddCluster stores.
        public int ClusterId { get; set; }
        public string ClusterName { get; set; }
    }

    public class VirtualGroupInfo
    {
        // The attributes TalleRex.EnterpriseServer.DataBase's UpdateVirtualGroups reads from /groups/group (Migration2141).
        public int GroupId { get; set; }
        public int DistributionType { get; set; }
        public bool BindDistributionToPrimary { get; set; }
        public bool IsClusterGroup { get; set; }
    }

    public class ServerServicesInfo
    {
        // A server with its services, as the portal's top menu reads them (ServiceInfos[].ProviderName).
        public int ServerId { get; set; }
        public string ServerName { get; set; }
        public List<ServiceInfo> ServiceInfos { get; set; }
    }
}
