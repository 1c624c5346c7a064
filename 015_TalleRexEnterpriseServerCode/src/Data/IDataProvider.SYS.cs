using System;
using System.Data;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>One property of a SystemSettings group, added or replaced (PropertyValueInt beside the text value).</summary>
        void SetSystemSetting(string settingsName, string propertyName, string value, int? valueInt);

        /// <summary>
        /// True when the password's SHA-1 stands in the breached-passwords database more often than the tolerance allows.
        /// </summary>
        bool IsPasswordCompromised(string connectionString, string password, int passwordBreachTolerance);

        /// <summary>The account-management quotas (procedure GetAccountManagementQuotas, Migration 4074), with a space's values.</summary>
        DataSet GetAccountManagementQuotas(int? packageId);

        void DeleteGeneralAccessTokenExpired();

        int AddGeneralAccessToken(GeneralAccessToken token);

        void DeleteGeneralAccessToken(int id);

        /// <summary>The newest audit-log record whose item name matches the LIKE pattern; nulls when none does.</summary>
        (long? Id, DateTime? StartDate, int? SeverityId) GetLastAuditLogRecordByItemNameLike(string itemNamePattern);

        /// <summary>The default value of one parameter of a scheduler task (ScheduleTaskParameters.DefaultValue).</summary>
        void UpdateScheduleTaskParameterDefault(string taskId, string parameterId, string defaultValue);
    }
}
