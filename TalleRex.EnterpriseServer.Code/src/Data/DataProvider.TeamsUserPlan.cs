using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public int GetExchangeAccountIdByEmailAddress(string emailAddress)
        {
            var outAccountID = new SqlParameter("@AccountID", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var parameters = new List<SqlParameter> { new SqlParameter("@EmailAddress", (object)emailAddress ?? global::System.DBNull.Value), outAccountID };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountIdByEmailAddress", parameters.ToArray());
            return ToValue<int>(outAccountID.Value);
        }

        public void SetOrganizationDefaultTeamsUserPlan(int itemId, int planId)
        {
            // No procedure of TalleRex.EnterpriseServer.DataBase sets the column GetExchangeOrganization returns, so this is parameterized SQL.
            var parameters = new List<SqlParameter> { new SqlParameter("@ItemID", itemId), new SqlParameter("@TeamsUserPlanId", planId) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, "UPDATE ExchangeOrganizations SET TeamsUserPlanId = @TeamsUserPlanId WHERE ItemID = @ItemID", parameters.ToArray());
        }
    }
}
