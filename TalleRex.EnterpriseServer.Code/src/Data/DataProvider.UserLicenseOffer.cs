using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public void UpdateO365UserLicenseOffer(int id, string offerId, string name)
        {
            // No procedure of TalleRex.EnterpriseServer.DataBase writes these two columns of one row, so this is parameterized SQL.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@ID", id),
                new SqlParameter("@OfferId", (object)offerId ?? global::System.DBNull.Value),
                new SqlParameter("@Name", (object)name ?? global::System.DBNull.Value)
            };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, "UPDATE O365UserLicenses SET OfferId = @OfferId, Name = @Name WHERE ID = @ID", parameters.ToArray());
        }
    }
}
