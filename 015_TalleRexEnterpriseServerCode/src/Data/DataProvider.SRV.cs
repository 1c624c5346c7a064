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
