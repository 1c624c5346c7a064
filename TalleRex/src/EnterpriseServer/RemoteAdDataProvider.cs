/*
 * Thin static wrappers over stored procedures for remote directory users and device settings. Each
 * call resolves the procedure name by prefixing ObjectQualifier and runs against the base
 * ConnectionString without a transaction. Lookups return open data readers for the caller to
 * consume, and the other calls execute a single statement.
 */
using System.Data;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;

namespace TalleRex.EnterpriseServer
{
    public class RemoteAdDataProvider : DataProviderBase<RemoteAdDataProvider>
    {
        /// <summary>
        /// A null userId is sent as 0, while isImported is passed through unchanged. The filter and
        /// sort column names go through VerifyColumnName, and the filter value goes through
        /// VerifyColumnValue, before they reach the procedure. The caller owns the returned reader
        /// and should close it to release the connection.
        /// </summary>
        public static IDataReader GetAdUsersPaged(int deviceId, int? userId, bool? isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRemoteAdUsersPaged",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@UserId", userId.GetValueOrDefault()),
                new SqlParameter("@IsImported", isImported),
                new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
                new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
                new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
                new SqlParameter("@StartRow", startRow),
                new SqlParameter("@MaximumRows", maximumRows),
                new SqlParameter("@WithInfo", withInfo)
                );
        }

        public static int AddOrUpdateRemoteAdUser(int deviceId, string displayName, string userPrincipalName, string info)
        {
            // The procedure's first result column is unboxed straight to int, so it must return an
            // integer value.
            return (int)SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddOrUpdateRemoteAdUser",
                new SqlParameter("@DeviceId", deviceId),
                new SqlParameter("@DisplayName", displayName),
                new SqlParameter("@UserPrincipalName", userPrincipalName),
                new SqlParameter("@Info", info)
                );
        }

        public static void DeleteRemoteAdUser(int id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRemoteAdUser",
                new SqlParameter("@ID", id));
        }

        public static void ImportRemoteAdUser(int id, bool isImported)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ImportRemoteAdUser",
                new SqlParameter("@Id", id), 
                new SqlParameter("@IsImported", isImported));
        }

        /// <summary>
        /// mappedAccountId is passed through as given, including when it is null.
        /// </summary>
        public static void MapRemoteAdUser(int id, int? mappedAccountId)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "MapRemoteAdUser",
                new SqlParameter("@ID", id),
                new SqlParameter("@MappedAccountId", mappedAccountId));
        }

        /// <summary>
        /// As with the paged lookup, the returned reader stays open until the caller closes it.
        /// </summary>
        public static IDataReader GetOrgUserRemoteUsers(int orgUserId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrgUserRemoteUsers",
                new SqlParameter("@OrgUserId", orgUserId));
        }

        public static void SetDeviceRemoteAd(int id, bool isEnabled)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceRemoteAd",
                new SqlParameter("@Id", id), new SqlParameter("@IsEnabled", isEnabled));
        }


    }
}
