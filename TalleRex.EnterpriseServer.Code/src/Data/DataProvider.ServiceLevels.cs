using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public IDataReader GetSupportServiceLevelLicenseOffers(int levelId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelId) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetSupportServiceLevelLicenseOffers", parameters.ToArray());
        }

        public void SetSupportServiceLevelLicenseOffers(int levelId, string[] offerIds)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LevelID", levelId), new SqlParameter("@OfferIds", string.Join(",", offerIds ?? Array.Empty<string>())) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetSupportServiceLevelLicenseOffers", parameters.ToArray());
        }
    }
}
