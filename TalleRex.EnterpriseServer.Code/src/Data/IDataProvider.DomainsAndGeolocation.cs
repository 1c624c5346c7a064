using System.Data;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>TalleRex.EnterpriseServer.DataBase's AddDomain with every column of its latest form (Migration4608); the new domain's id.</summary>
        int AddDomain(int actorId, DomainInfo domain);

        /// <summary>TalleRex.EnterpriseServer.DataBase's UpdateDomain with every column of its latest form (Migration4608).</summary>
        void UpdateDomain(int actorId, DomainInfo domain);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetIpGeolocationDataByExternalIp: the latest stored record of the address (of the item, when given).</summary>
        IDataReader GetIpGeolocationDataByExternalIp(string externalIp, int? itemId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetIpGeolocationDataByIds: the records of the comma-separated ids.</summary>
        IDataReader GetIpGeolocationDataByIds(string ids);

        /// <summary>TalleRex.EnterpriseServer.DataBase's UpdateIpGeolocationData: inserts or updates the address's record; its id.</summary>
        int UpdateIpGeolocationData(IpGeolocationDataDbModel data);

        /// <summary>TalleRex.EnterpriseServer.DataBase's GetServicePAMShadowGroup: the service's shadow groups (the group decrypted).</summary>
        IDataReader GetServicePAMShadowGroup(int serviceId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's AddServicePAMShadowGroup; the new id.</summary>
        int AddServicePAMShadowGroup(ServicePAMShadowGroup group);

        /// <summary>TalleRex.EnterpriseServer.DataBase's UpdateServicePAMShadowGroup.</summary>
        void UpdateServicePAMShadowGroup(ServicePAMShadowGroup group);

        /// <summary>TalleRex.EnterpriseServer.DataBase's DeleteServicePAMShadowGroup.</summary>
        void DeleteServicePAMShadowGroup(int id);
    }
}
