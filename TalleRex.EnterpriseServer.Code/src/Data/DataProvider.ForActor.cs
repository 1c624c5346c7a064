using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public DataSet GetAllOrganizationsForActor(int actorId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId) };
            var result = SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllOrganizationsForActor", parameters.ToArray());
            return result;
        }

        public IDataReader GetExchangeAccountByIdForActor(int actorId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorID", actorId), new SqlParameter("@Id", id) };
            var result = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetExchangeAccountByIdForActor", parameters.ToArray());
            return result;
        }
    }
}
