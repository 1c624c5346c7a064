using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public int[] GetAllPackageServiceIdDynamic(int packageId, string groupName)
        {
            using var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackageServiceIDs",
                new SqlParameter("@ActorID", -1), new SqlParameter("@PackageID", packageId),
                new SqlParameter("@GroupName", (object)groupName ?? global::System.DBNull.Value), new SqlParameter("@ForceTreatAsCluster", false));
            var ids = new List<int>();
            while (reader.Read())
                if (!reader.IsDBNull(0))
                    ids.Add(reader.GetInt32(0));
            return ids.ToArray();
        }

        public List<DefenderTopRecommendation> GetDefenderTopRecommendations(int orgItemId, int count, int timeoutSeconds)
        {
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetDefenderTopRecommendations", timeoutSeconds,
                new SqlParameter("@OrgItemId", orgItemId), new SqlParameter("@Count", count));
            return ObjectUtils.CreateListFromDataReader<DefenderTopRecommendation>(reader);
        }

        public List<AzureLogAnalyticsWorkspacesEntity> GetAzureLogAnalyticsWorkspaces(int itemId)
        {
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT * FROM dbo.AzureLogAnalyticsWorkspaces WHERE ItemId = @ItemId ORDER BY Id", new SqlParameter("@ItemId", itemId));
            return ObjectUtils.CreateListFromDataReader<AzureLogAnalyticsWorkspacesEntity>(reader);
        }
    }
}
