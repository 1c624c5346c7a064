using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public void UpdateExchangeAccountDisabledByCustomer(int accountId, bool disabledByCustomer)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountId), new SqlParameter("@DisabledByCustomer", disabledByCustomer) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountDisabledByCustomer", parameters.ToArray());
        }
    }
}
