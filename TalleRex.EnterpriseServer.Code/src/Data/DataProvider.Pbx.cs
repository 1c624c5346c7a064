using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.PBX;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The PBX tables have no procedures in TalleRex.EnterpriseServer.DataBase, so these are parameterized SQL over them.
    public partial class DataProvider
    {
        private const string PbxTenantSelect = @"SELECT T.Id, T.RenvedorObjectId, T.TenantCode, T.TenantName,
	ISNULL(T.ExtensionStart, 0) AS ExtensionStart, ISNULL(T.ExtensionEnd, 0) AS ExtensionEnd, O.OrgItemId
FROM PbxTenants T LEFT JOIN VoicePbxOrgs O ON O.PbxTenantId = T.Id
WHERE T.PackageId = @PackageId";

        private const string PbxUserExtensionSelect = "SELECT Id, PbxTenantId, AccountId, RenvedorExtensionId, CreatedDateUtc FROM PbxUserExtensions";

        private static object DbValue(object value) => value ?? global::System.DBNull.Value;

        private IDataReader ExecutePbxReader(string sql, params SqlParameter[] parameters)
            => SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, sql, parameters);

        private void ExecutePbxNonQuery(string sql, params SqlParameter[] parameters)
            => SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql, parameters);

        public List<PbxTenant> GetPbxTenantsFromDb(int packageId)
            => ExecutePbxReader(PbxTenantSelect + " ORDER BY T.TenantName", new SqlParameter("@PackageId", packageId))
                .CreateListFromDataReader<PbxTenant>();

        public PbxTenant GetPbxTenantFromDb(int packageId, int tenantId)
            => ExecutePbxReader(PbxTenantSelect + " AND T.Id = @Id", new SqlParameter("@PackageId", packageId), new SqlParameter("@Id", tenantId))
                .FillObjectFromDataReader<PbxTenant>();

        public List<string> GetPbxTenantCodesByServiceId(int serviceId)
        {
            var codes = new List<string>();
            using (var reader = ExecutePbxReader("SELECT TenantCode FROM PbxTenants WHERE ServiceId = @ServiceId", new SqlParameter("@ServiceId", serviceId)))
            {
                while (reader.Read())
                    codes.Add(reader.GetString(0));
            }
            return codes;
        }

        public int InsertPbxTenant(int packageId, int serviceId, PbxTenant tenant)
        {
            object id = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                @"INSERT INTO PbxTenants (PackageId, ServiceId, TenantCode, TenantName, ExtensionStart, ExtensionEnd, RenvedorObjectId)
VALUES (@PackageId, @ServiceId, @TenantCode, @TenantName, @ExtensionStart, @ExtensionEnd, @RenvedorObjectId);
SELECT CAST(SCOPE_IDENTITY() AS int)",
                new SqlParameter("@PackageId", packageId), new SqlParameter("@ServiceId", serviceId),
                new SqlParameter("@TenantCode", DbValue(tenant.TenantCode)), new SqlParameter("@TenantName", DbValue(tenant.TenantName)),
                new SqlParameter("@ExtensionStart", tenant.ExtensionStart), new SqlParameter("@ExtensionEnd", tenant.ExtensionEnd),
                new SqlParameter("@RenvedorObjectId", DbValue(tenant.RenvedorObjectId)));
            return global::System.Convert.ToInt32(id);
        }

        public void UpdatePbxTenantInDb(int tenantId, PbxTenant tenant)
            => ExecutePbxNonQuery(@"UPDATE PbxTenants SET TenantCode = @TenantCode, TenantName = @TenantName, ExtensionStart = @ExtensionStart,
	ExtensionEnd = @ExtensionEnd, RenvedorObjectId = @RenvedorObjectId WHERE Id = @Id",
                new SqlParameter("@Id", tenantId),
                new SqlParameter("@TenantCode", DbValue(tenant.TenantCode)), new SqlParameter("@TenantName", DbValue(tenant.TenantName)),
                new SqlParameter("@ExtensionStart", tenant.ExtensionStart), new SqlParameter("@ExtensionEnd", tenant.ExtensionEnd),
                new SqlParameter("@RenvedorObjectId", DbValue(tenant.RenvedorObjectId)));

        // The tenant's organization link, Teams app, voice policies and extension links go with it (ON DELETE CASCADE).
        public void DeletePbxTenantFromDb(int tenantId)
            => ExecutePbxNonQuery("DELETE FROM PbxTenants WHERE Id = @Id", new SqlParameter("@Id", tenantId));

        public void UpsertPbxOrgLink(int tenantId, int? orgItemId)
            => ExecutePbxNonQuery(@"DELETE FROM VoicePbxOrgs WHERE PbxTenantId = @PbxTenantId
IF @OrgItemId IS NOT NULL
	INSERT INTO VoicePbxOrgs (PbxTenantId, OrgItemId) VALUES (@PbxTenantId, @OrgItemId)",
                new SqlParameter("@PbxTenantId", tenantId), new SqlParameter("@OrgItemId", SqlDbType.Int) { Value = DbValue(orgItemId) });

        public List<int> GetLinkedPbxOrgItemIds(int packageId, int? excludeTenantId)
        {
            var ids = new List<int>();
            using (var reader = ExecutePbxReader(@"SELECT O.OrgItemId FROM VoicePbxOrgs O INNER JOIN PbxTenants T ON T.Id = O.PbxTenantId
WHERE T.PackageId = @PackageId AND (@ExcludeTenantId IS NULL OR T.Id <> @ExcludeTenantId)",
                       new SqlParameter("@PackageId", packageId), new SqlParameter("@ExcludeTenantId", SqlDbType.Int) { Value = DbValue(excludeTenantId) }))
            {
                while (reader.Read())
                    ids.Add(reader.GetInt32(0));
            }
            return ids;
        }

        public PbxTeamsAppInfo GetPbxTenantTeamsApp(int pbxTenantId)
            => ExecutePbxReader("SELECT PbxTenantId, AzureTenantId, ApplicationClientId, DisplayName, SecretExpirationUtc FROM PbxTenantTeamsApps WHERE PbxTenantId = @PbxTenantId",
                    new SqlParameter("@PbxTenantId", pbxTenantId))
                .FillObjectFromDataReader<PbxTeamsAppInfo>();

        public void UpsertPbxTenantTeamsApp(int pbxTenantId, string azureTenantId, string applicationClientId, string displayName, global::System.DateTime? secretExpirationUtc)
            => ExecutePbxNonQuery(@"UPDATE PbxTenantTeamsApps SET AzureTenantId = @AzureTenantId, ApplicationClientId = @ApplicationClientId,
	DisplayName = @DisplayName, SecretExpirationUtc = @SecretExpirationUtc WHERE PbxTenantId = @PbxTenantId
IF @@ROWCOUNT = 0
	INSERT INTO PbxTenantTeamsApps (PbxTenantId, AzureTenantId, ApplicationClientId, DisplayName, SecretExpirationUtc)
	VALUES (@PbxTenantId, @AzureTenantId, @ApplicationClientId, @DisplayName, @SecretExpirationUtc)",
                new SqlParameter("@PbxTenantId", pbxTenantId),
                new SqlParameter("@AzureTenantId", SqlDbType.UniqueIdentifier) { Value = global::System.Guid.Parse(azureTenantId) },
                new SqlParameter("@ApplicationClientId", DbValue(applicationClientId)),
                new SqlParameter("@DisplayName", SqlDbType.NVarChar, 256) { Value = DbValue(displayName) },
                new SqlParameter("@SecretExpirationUtc", SqlDbType.DateTime2) { Value = DbValue(secretExpirationUtc) });

        public (string AzureTenantId, string ApplicationClientId)? DeletePbxTenantTeamsApp(int pbxTenantId)
        {
            using (var reader = ExecutePbxReader("DELETE FROM PbxTenantTeamsApps OUTPUT DELETED.AzureTenantId, DELETED.ApplicationClientId WHERE PbxTenantId = @PbxTenantId",
                       new SqlParameter("@PbxTenantId", pbxTenantId)))
            {
                if (!reader.Read())
                    return null;
                return (reader.GetGuid(0).ToString(), reader.GetString(1));
            }
        }

        public List<PbxUserExtension> GetUserExtensionsForAccount(int accountId)
            => ExecutePbxReader(PbxUserExtensionSelect + " WHERE AccountId = @AccountId", new SqlParameter("@AccountId", accountId))
                .CreateListFromDataReader<PbxUserExtension>();

        public List<PbxUserExtension> GetUserExtensionsForTenant(int pbxTenantId)
            => ExecutePbxReader(PbxUserExtensionSelect + " WHERE PbxTenantId = @PbxTenantId", new SqlParameter("@PbxTenantId", pbxTenantId))
                .CreateListFromDataReader<PbxUserExtension>();

        public void InsertPbxUserExtension(int pbxTenantId, int accountId, int renvedorExtensionId)
            => ExecutePbxNonQuery("INSERT INTO PbxUserExtensions (PbxTenantId, AccountId, RenvedorExtensionId) VALUES (@PbxTenantId, @AccountId, @RenvedorExtensionId)",
                new SqlParameter("@PbxTenantId", pbxTenantId), new SqlParameter("@AccountId", accountId), new SqlParameter("@RenvedorExtensionId", renvedorExtensionId));

        public void DeletePbxUserExtension(int pbxTenantId, int accountId, int renvedorExtensionId)
            => ExecutePbxNonQuery("DELETE FROM PbxUserExtensions WHERE PbxTenantId = @PbxTenantId AND AccountId = @AccountId AND RenvedorExtensionId = @RenvedorExtensionId",
                new SqlParameter("@PbxTenantId", pbxTenantId), new SqlParameter("@AccountId", accountId), new SqlParameter("@RenvedorExtensionId", renvedorExtensionId));

        public PbxTenantVoicePoliciesLink GetPbxTenantVoicePolicies(int pbxTenantId)
            => ExecutePbxReader("SELECT PbxTenantId, PstnGatewayIdentity, VoiceRouteIdentity, VoiceRoutingPolicyIdentity FROM PbxTenantVoicePolicies WHERE PbxTenantId = @PbxTenantId",
                    new SqlParameter("@PbxTenantId", pbxTenantId))
                .FillObjectFromDataReader<PbxTenantVoicePoliciesLink>();

        public void UpsertPbxTenantVoicePolicies(int pbxTenantId, string pstnGatewayIdentity, string voiceRouteIdentity, string voiceRoutingPolicyIdentity)
            => ExecutePbxNonQuery(@"UPDATE PbxTenantVoicePolicies SET PstnGatewayIdentity = @PstnGatewayIdentity, VoiceRouteIdentity = @VoiceRouteIdentity,
	VoiceRoutingPolicyIdentity = @VoiceRoutingPolicyIdentity, LinkedDateUtc = SYSUTCDATETIME() WHERE PbxTenantId = @PbxTenantId
IF @@ROWCOUNT = 0
	INSERT INTO PbxTenantVoicePolicies (PbxTenantId, PstnGatewayIdentity, VoiceRouteIdentity, VoiceRoutingPolicyIdentity)
	VALUES (@PbxTenantId, @PstnGatewayIdentity, @VoiceRouteIdentity, @VoiceRoutingPolicyIdentity)",
                new SqlParameter("@PbxTenantId", pbxTenantId),
                new SqlParameter("@PstnGatewayIdentity", SqlDbType.NVarChar, 256) { Value = DbValue(pstnGatewayIdentity) },
                new SqlParameter("@VoiceRouteIdentity", SqlDbType.NVarChar, 256) { Value = DbValue(voiceRouteIdentity) },
                new SqlParameter("@VoiceRoutingPolicyIdentity", SqlDbType.NVarChar, 256) { Value = DbValue(voiceRoutingPolicyIdentity) });
    }
}
