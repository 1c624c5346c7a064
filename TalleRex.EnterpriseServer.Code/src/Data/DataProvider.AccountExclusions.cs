using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        public void UpdateExchangeAccountExclusionReasonData(int accountId, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountId), new SqlParameter("@ExcludeFromMFACompliance", excludeFromMFACompliance),
                new SqlParameter("@ExclusionReasonMFACompliance", (object)exclusionReasonMFACompliance ?? DBNull.Value),
                new SqlParameter("@ExclusionReasonMFAComplianceUpdatedBy", (object)exclusionReasonMFAComplianceUpdatedBy ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountExclusionReasonData", parameters.ToArray());
        }

        public void UpdateExchangeAccountExcludeFromMFAEnforcement(int accountId, bool excludeFromMFAEnforcement)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountId), new SqlParameter("@ExcludeFromMFAEnforcement", excludeFromMFAEnforcement) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountExcludeFromMFAEnforcement", parameters.ToArray());
        }

        public void UpdateExchangeAccountExcludeFromBlockLegacyAuthentication(int accountId, bool excludeFromBlockLegacyAuthentication)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountId), new SqlParameter("@ExcludeFromBlockLegacyAuthentication", excludeFromBlockLegacyAuthentication) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountExcludeFromBlockLegacyAuthentication", parameters.ToArray());
        }

        public void UpdateExchangeAccountIgnoreOversizedMailboxCondition(int accountId, bool ignoreOversizedMailboxCondition)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@AccountID", accountId), new SqlParameter("@IgnoreOversizedMailboxCondition", ignoreOversizedMailboxCondition) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateExchangeAccountIgnoreOversizedMailboxCondition", parameters.ToArray());
        }
    }
}
