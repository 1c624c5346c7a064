using System.Data;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>018's AddDomain with every column of its latest form (Migration4608); the new domain's id.</summary>
        int AddDomain(int actorId, DomainInfo domain);

        /// <summary>018's UpdateDomain with every column of its latest form (Migration4608).</summary>
        void UpdateDomain(int actorId, DomainInfo domain);

        /// <summary>018's GetIpGeolocationDataByExternalIp: the latest stored record of the address (of the item, when given).</summary>
        IDataReader GetIpGeolocationDataByExternalIp(string externalIp, int? itemId);

        /// <summary>018's GetIpGeolocationDataByIds: the records of the comma-separated ids.</summary>
        IDataReader GetIpGeolocationDataByIds(string ids);

        /// <summary>018's UpdateIpGeolocationData: inserts or updates the address's record; its id.</summary>
        int UpdateIpGeolocationData(IpGeolocationDataDbModel data);

        /// <summary>018's GetServicePAMShadowGroup: the service's shadow groups (the group decrypted).</summary>
        IDataReader GetServicePAMShadowGroup(int serviceId);

        /// <summary>018's AddServicePAMShadowGroup; the new id.</summary>
        int AddServicePAMShadowGroup(ServicePAMShadowGroup group);

        /// <summary>018's UpdateServicePAMShadowGroup.</summary>
        void UpdateServicePAMShadowGroup(ServicePAMShadowGroup group);

        /// <summary>018's DeleteServicePAMShadowGroup.</summary>
        void DeleteServicePAMShadowGroup(int id);
    }
}
