using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public IDataReader GetAIFlaggedNotesByUserId(int actorId, int userId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAIFlaggedNotesByUserId",
                new SqlParameter("@ActorID", actorId), new SqlParameter("@UserId", userId));
        }
    }
}
