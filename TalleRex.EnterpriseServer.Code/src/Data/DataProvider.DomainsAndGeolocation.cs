using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public int AddDomain(int actorId, DomainInfo domain)
        {
            var outDomainID = new SqlParameter("@DomainID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { outDomainID, new SqlParameter("@ActorID", actorId), new SqlParameter("@PackageID", domain.PackageId), new SqlParameter("@ZoneItemID", domain.ZoneItemId), new SqlParameter("@DomainName", (object)domain.DomainName ?? DBNull.Value), new SqlParameter("@HostingAllowed", domain.HostingAllowed), new SqlParameter("@WebSiteID", domain.WebSiteId), new SqlParameter("@MailDomainID", domain.MailDomainId), new SqlParameter("@IsSubDomain", domain.IsSubDomain), new SqlParameter("@IsInstantAlias", domain.IsInstantAlias), new SqlParameter("@IsDomainPointer", domain.IsDomainPointer) };
            parameters.AddRange(DomainSettingParameters(domain));
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddDomain", parameters.ToArray());
            return ToValue<int>(outDomainID.Value);
        }

        public void UpdateDomain(int actorId, DomainInfo domain)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@DomainID", domain.DomainId), new SqlParameter("@ActorID", actorId), new SqlParameter("@ZoneItemID", domain.ZoneItemId), new SqlParameter("@HostingAllowed", domain.HostingAllowed), new SqlParameter("@WebSiteID", domain.WebSiteId), new SqlParameter("@MailDomainID", domain.MailDomainId), new SqlParameter("@DomainItemID", domain.DomainItemId) };
            parameters.AddRange(DomainSettingParameters(domain));
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateDomain", parameters.ToArray());
        }

        public IDataReader GetIpGeolocationDataByExternalIp(string externalIp, int? itemId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ExternalIp", (object)externalIp ?? DBNull.Value), new SqlParameter("@ItemId", (object)itemId ?? DBNull.Value) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIpGeolocationDataByExternalIp", parameters.ToArray());
        }

        public IDataReader GetIpGeolocationDataByIds(string ids)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Ids", (object)ids ?? DBNull.Value) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetIpGeolocationDataByIds", parameters.ToArray());
        }

        public int UpdateIpGeolocationData(IpGeolocationDataDbModel data)
        {
            var outId = new SqlParameter("@Id", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@ItemId", data.ItemId), new SqlParameter("@ExternalIp", (object)data.ExternalIp ?? DBNull.Value),
                new SqlParameter("@LocationCountry", (object)data.LocationCountry ?? DBNull.Value), new SqlParameter("@LocationRegion", (object)data.LocationRegion ?? DBNull.Value),
                new SqlParameter("@LocationCity", (object)data.LocationCity ?? DBNull.Value), new SqlParameter("@LocationLatitude", (object)data.LocationLatitude ?? DBNull.Value),
                new SqlParameter("@LocationLongitude", (object)data.LocationLongitude ?? DBNull.Value), new SqlParameter("@LocationPostalCode", (object)data.LocationPostalCode ?? DBNull.Value),
                new SqlParameter("@LocationTimezone", (object)data.LocationTimezone ?? DBNull.Value), new SqlParameter("@LocationGeonameId", (object)data.LocationGeonameId ?? DBNull.Value),
                new SqlParameter("@Domains", (object)data.Domains ?? DBNull.Value), new SqlParameter("@AsAsn", (object)data.AsAsn ?? DBNull.Value),
                new SqlParameter("@AsName", (object)data.AsName ?? DBNull.Value), new SqlParameter("@AsRoute", (object)data.AsRoute ?? DBNull.Value),
                new SqlParameter("@AsDomain", (object)data.AsDomain ?? DBNull.Value), new SqlParameter("@AsType", (object)data.AsType ?? DBNull.Value),
                new SqlParameter("@Isp", (object)data.Isp ?? DBNull.Value), new SqlParameter("@ConnectionType", (object)data.ConnectionType ?? DBNull.Value),
                new SqlParameter("@FullJson", (object)data.FullJson ?? DBNull.Value), new SqlParameter("@WhoisLastRefreshedDate", (object)data.WhoisLastRefreshedDate ?? DBNull.Value),
                outId
            };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateIpGeolocationData", parameters.ToArray());
            return ToValue<int>(outId.Value);
        }

        public IDataReader GetServicePAMShadowGroup(int serviceId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", serviceId) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetServicePAMShadowGroup", parameters.ToArray());
        }

        public int AddServicePAMShadowGroup(ServicePAMShadowGroup group)
        {
            var outId = new SqlParameter("@Id", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@ServiceId", group.ServiceId), new SqlParameter("@DisplayName", (object)group.DisplayName ?? DBNull.Value), new SqlParameter("@ShadowGroup", (object)group.ShadowGroup ?? DBNull.Value), new SqlParameter("@RequiredAuthentication", group.RequiredAuthentication), outId };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddServicePAMShadowGroup", parameters.ToArray());
            return ToValue<int>(outId.Value);
        }

        public void UpdateServicePAMShadowGroup(ServicePAMShadowGroup group)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", group.Id), new SqlParameter("@ServiceId", group.ServiceId), new SqlParameter("@DisplayName", (object)group.DisplayName ?? DBNull.Value), new SqlParameter("@ShadowGroup", (object)group.ShadowGroup ?? DBNull.Value), new SqlParameter("@RequiredAuthentication", group.RequiredAuthentication) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateServicePAMShadowGroup", parameters.ToArray());
        }

        public void DeleteServicePAMShadowGroup(int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteServicePAMShadowGroup", parameters.ToArray());
        }

        private static SqlParameter[] DomainSettingParameters(DomainInfo domain) => new[]
        {
            new SqlParameter("@IsDisableExpirationNotifications", domain.IsDisableExpirationNotifications),
            new SqlParameter("@IsUseForInstanceAliasHostnames", domain.IsUseForInstanceAliasHostnames),
            new SqlParameter("@AllowHypervHostnames", domain.AllowHypervHostnames),
            new SqlParameter("@AllowHypervForAllCustomers", domain.AllowHypervForAllCustomers),
            new SqlParameter("@ExcludeDomainFromDmarcAutoCorrection", domain.ExcludeDomainFromDmarcAutoCorrection),
            new SqlParameter("@CwDisableTicketCreationDkimDnsMissing", domain.CwDisableTicketCreationDkimDnsMissing),
            new SqlParameter("@CwDisableTicketCreationSpfDnsMissing", domain.CwDisableTicketCreationSpfDnsMissing),
            new SqlParameter("@CwDisableTicketCreationDmarcDnsMissing", domain.CwDisableTicketCreationDmarcDnsMissing),
            new SqlParameter("@CwDisableTicketCreationDkimSignatureNotConfigured", domain.CwDisableTicketCreationDkimSignatureNotConfigured),
            new SqlParameter("@CwDisableTicketCreationDmarcRecordIsNonCompliant", domain.CwDisableTicketCreationDmarcRecordIsNonCompliant)
        };
    }
}
