/*
 * Three data providers read and write SQL Server data, each call given the connection string from
 * DataProviderBase rather than a caller's transaction. PowerBiDataProvider returns lists of
 * devices, organization users, packages, package addons and customers, every query limited by a
 * join to UsersTree(@actorId, 1); the queries that read decrypted data open a key with
 * OpenCYNEDEXKey first and close it with CloseCYNEDEXKey in the same batch. RemoteAdDataProvider
 * forwards its arguments to stored procedures named with ObjectQualifier. ScheduleDataProvider
 * gets or creates a scheduler instance id, which callers then pass to GrabNextSchedule and
 * ReleaseSchedule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base;
using Microsoft.Data.SqlClient;
using System.Net.Http;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using System.Text.Json;
using System.Text.Json.Serialization;
using NodaTime;
using System.Collections.Concurrent;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Data;

public class PowerBiDataProvider(IConfiguration configuration) : DataProviderBase(configuration), IPowerBiDataProvider
{
    /// <summary>
    /// Devices are tied to their owner through ServiceItems and Packages, with Packages.UserID
    /// returned as CustomerId; rows with Deleted set are excluded.
    /// </summary>
    public List<Base.PowerBi.Device> GetDevices(int actorId)
    {
        var inputs = new
        {
            actorId
        };
        // The OpenCYNEDEXKey and CloseCYNEDEXKey calls bracket the decrypting SELECT in the same batch.
        // The decrypt functions in the SELECT run between them. If the SELECT fails, the close
        // statement does not run in this batch.
        const string query = """

                             exec dbo.OpenCYNEDEXKey;
                             SELECT ID as Id, Name as Name, Packages.UserID as CustomerId, Guid, dbo.CYNEDEXDecryptBigString(Info) as Info, FriendlyName, DeviceType, Device.LastHeartbeat
                             FROM DeviceInfoView as Device
                             JOIN ServiceItems ON ServiceItems.ItemID = Device.ItemID
                             JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
                             JOIN UsersTree(@actorId, 1) UsersTree ON UsersTree.UserId=Packages.UserId
                             WHERE Deleted = 0;
                             exec dbo.CloseCYNEDEXKey;

                             """;
        var builder = new SqlCommandBuilder()
            .AddObject(inputs);

        var command = builder.GetCommand(query);

        return command.All<Base.PowerBi.Device>(ConnectionString);
    }

    /// <summary>
    /// Inner joins to DeviceSettingsView, DeviceItemView, ServiceItems and Packages drop a device
    /// lacking a row in any of them. The LEFT JOIN to UsersDecrypted keeps devices with no
    /// ExclusionReasonUpdatedBy and gives them a null ExclusionReasonUpdatedByFullName. ApiKey,
    /// Info and Settings each go through a different decrypt function, all run between the key open
    /// and close.
    /// </summary>
    public List<Base.WindowsAgent.DeviceInfo> GetDeviceInfos(int actorId)
    {
        var inputs = new
        {
            actorId
        };

        // Info falls back to an empty string when decryption yields NULL. Settings falls back to
        // the stored column value when CYNEDEXDecryptString returns NULL, so an undecryptable value
        // is returned as stored.
        const string query = """

                             EXEC dbo.OpenCYNEDEXKey;
                             SELECT
                                 D.ID,
                                 [Guid],
                                 Name,
                                 FriendlyName,
                                 D.ItemID,
                                 UserItemID,
                                 LastHeartbeat,
                                 DeviceUser,
                                 DeviceUserId,
                                 CurrentUser,
                                 CurrentUserId,
                                 Deleted,
                                 ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
                                 D.IsRemoteAd,
                                 D.IoTName,
                                 Info = ISNULL(dbo.NewBigFieldDecrypt(Info), ''),
                                 DS.AdSyncEnabled,
                                 DS.VeeamEnabled,
                                 DS.VeeamLastConnectResult,
                                 DS.VeeamLastConnectMessage,
                                 D.DeviceType,
                                 D.SettingId,
                                 Settings=ISNULL(dbo.CYNEDEXDecryptString(d.Settings),d.Settings),
                                 D.UpdateInProcess,
                                 D.ExcludeFromIntuneCompliance,
                                 D.ExclusionReason,
                                 D.ExclusionReasonUpdatedBy,
                                 D.ExclusionReasonUpdatedOn,
                                 u.FullName AS ExclusionReasonUpdatedByFullName,
                                 D.IpGeolocationDataId 
                             FROM Device D
                             JOIN DeviceSettingsView DS ON DS.Id=D.Id
                             JOIN DeviceItemView DI ON DI.Id=D.Id 
                             LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID 
                             JOIN ServiceItems ON ServiceItems.ItemID = D.ItemID
                             JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
                             JOIN UsersTree(@actorId, 1) UsersTree ON UsersTree.UserId=Packages.UserId
                             WHERE D.Deleted=0
                             exec dbo.CloseCYNEDEXKey;
                             
                             """;

        var builder = new SqlCommandBuilder()
            .AddObject(inputs);

        var command =
            builder.GetCommand(query);

        return command.All<Base.WindowsAgent.DeviceInfo>(ConnectionString);
    }

    /// <summary>
    /// Accounts come from ExchangeAccountsDecrypted, read between the key open and close, and are
    /// scoped through the owner of their service item's package; unlike the device queries there is
    /// no Deleted filter.
    /// </summary>
    public List<Base.PowerBi.OrgUser> GetOrgUsers(int actorId)
    {
        var inputs = new
        {
            actorId
        };
        const string query = """
                             exec dbo.OpenCYNEDEXKey;
                             SELECT AccountID as Id, AccountName as AccountName, Packages.UserID as CustomerId, DisplayName, PrimaryEmailAddress, SamAccountName, acc.CreatedDate, UserPrincipalName, IsVIP, IsO365Account
                             FROM ExchangeAccountsDecrypted acc
                             JOIN ServiceItems ON ServiceItems.ItemID = acc.ItemID
                             JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
                             JOIN UsersTree(@actorId, 1) UsersTree ON UsersTree.UserId=Packages.UserId
                             exec dbo.CloseCYNEDEXKey;
                             """;
        var builder = new SqlCommandBuilder()
            .AddObject(inputs);

        var command =
            builder.GetCommand(query);

        return command.All<Base.PowerBi.OrgUser>(ConnectionString);
    }

    /// <summary>
    /// No decrypted column is read, so the key calls are absent; the inner join to HostingPlans
    /// leaves out packages whose PlanID has no matching plan.
    /// </summary>
    public List<Base.PowerBi.Package> GetPackages(int actorId)
    {
        var inputs = new
        {
            actorId
        };
        const string query = """

                             SELECT Packages.PackageID as Id, Packages.PackageName as Name, Packages.UserID as CustomerId, HostingPlans.PlanName as HostingPlanName, PurchaseDate
                             FROM Packages
                             JOIN UsersTree(@actorId, 1) UsersTree ON UsersTree.UserId=Packages.UserId
                             JOIN HostingPlans ON HostingPlans.PlanID = Packages.PlanID
                                 
                             """;
        var builder = new SqlCommandBuilder()
            .AddObject(inputs);

        var command =
            builder.GetCommand(query);

        return command.All<Base.PowerBi.Package>(ConnectionString);
    }

    /// <summary>
    /// An addon's Name is the PlanName of the addon's own PlanID, while CustomerId is the user of
    /// the package the addon belongs to.
    /// </summary>
    public List<Base.PowerBi.PackageAddon> GetPackageAddons(int actorId)
    {
        var inputs = new
        {
            actorId
        };
        const string query = """

                             SELECT PackageAddons.PackageAddonID as Id, PackageAddons.PackageId, Packages.UserID as CustomerId, HostingPlans.PlanName as Name, PackageAddons.Quantity as Quantity
                             FROM PackageAddons
                             JOIN Packages ON Packages.PackageID = PackageAddons.PackageID
                             JOIN UsersTree(@actorId, 1) UsersTree ON UsersTree.UserId=Packages.UserId
                             JOIN HostingPlans ON HostingPlans.PlanID = PackageAddons.PlanID
                             """;
        var builder = new SqlCommandBuilder()
            .AddObject(inputs);

        var command =
            builder.GetCommand(query);

        return command.All<Base.PowerBi.PackageAddon>(ConnectionString);
    }

    /// <summary>
    /// UsersTree is joined directly on the user id rather than through Packages, so customers are
    /// returned whether or not they own a package; the RoleId and IsPeer conditions narrow the set
    /// further.
    /// </summary>
    public List<Base.PowerBi.Customer> GetCustomers(int actorId)
    {
        var inputs = new
        {
            actorId
        };
        const string query = """

                             exec dbo.OpenCYNEDEXKey;
                             SELECT u.UserId as Id, u.Username, u.FirstName, u.LastName, u.Email, u.SecondaryEmail, u.Address, u.City, u.State, u.Country, u.Zip, u.PrimaryPhone, u.SecondaryPhone, u.Fax, u.CompanyName 
                             FROM UsersDecrypted u
                             JOIN UsersTree(@actorId, 1) UsersTree ON UsersTree.UserId=u.UserId
                             WHERE RoleId=3 AND IsPeer=0
                             exec dbo.CloseCYNEDEXKey;
                             
                             """;
        var builder = new SqlCommandBuilder()
            .AddObject(inputs);

        var command =
            builder.GetCommand(query);

        return command.All<Base.PowerBi.Customer>(ConnectionString);
    }
}

/// <summary>
/// Every method calls a stored procedure whose name is ObjectQualifier followed by the procedure
/// name, passing named parameters that must match the procedure's own parameter names.
/// </summary>
public class RemoteAdDataProvider : DataProviderBase
{
    public RemoteAdDataProvider(IConfiguration configuration) : base(configuration) { }
    /// <summary>
    /// A null userId is sent as 0. The filter column, filter value and sort column pass through
    /// DataHelper's Verify methods before reaching the procedure. The returned IDataReader belongs
    /// to the caller, who must dispose it.
    /// </summary>
    public IDataReader GetAdUsersPaged(int deviceId, int? userId, bool? isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
    {
        SqlParameter[] param = [
            new SqlParameter("@DeviceId", deviceId),
            new SqlParameter("@UserId", userId ?? 0),
            new SqlParameter("@IsImported", isImported),
            new SqlParameter("@FilterColumn", DataHelper.VerifyColumnName(filterColumn)),
            new SqlParameter("@FilterValue", DataHelper.VerifyFilterValue(filterValue)),
            new SqlParameter("@SortColumn", DataHelper.VerifySorting(sortColumn)),
            new SqlParameter("@StartRow", startRow),
            new SqlParameter("@MaximumRows", maximumRows),
            new SqlParameter("@WithInfo", withInfo),
            ];

        return SqlHelper.ExecuteReader(this.ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRemoteAdUsersPaged", param);
    }

    public int AddOrUpdateRemoteAdUser(int deviceId, string displayName, string userPrincipalName, string info)
    {
        SqlParameter[] param = [
            new SqlParameter("@DeviceId", deviceId),
            new SqlParameter("@DisplayName", displayName),
            new SqlParameter("@UserPrincipalName", userPrincipalName),
            new SqlParameter("@Info", info)
            ];

        // The procedure's scalar result is unboxed straight to int, so it must return an int; a
        // NULL or a row-less result throws instead of yielding a default.
        return (int)SqlHelper.ExecuteScalar(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "AddOrUpdateRemoteAdUser", param);
    }

    public void DeleteRemoteAdUser(int id)
    {
        SqlParameter[] param = [
            new SqlParameter("@ID", id)
            ];

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "DeleteRemoteAdUser", param);
    }

    /// <summary>
    /// isImported defaults to true, so callers that only mark a user as imported can omit it.
    /// </summary>
    public void ImportRemoteAdUser(int id, bool isImported = true)
    {
        SqlParameter[] param = [
            new SqlParameter("@Id", id),
            new SqlParameter("@IsImported", isImported),
            ];

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ImportRemoteAdUser", param);
    }

    public void MapRemoteAdUser(int id, int? mappedAccountId)
    {
        SqlParameter[] param = [
            new SqlParameter("@ID", id),
                new SqlParameter("@MappedAccountId", mappedAccountId),
            ];

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "MapRemoteAdUser", param);
    }

    public IDataReader GetOrgUserRemoteUsers(int orgUserId)
    {
        SqlParameter[] param = [
            new SqlParameter("@OrgUserId", orgUserId),
            ];
        // As with GetAdUsersPaged, the caller owns the returned reader and must dispose it.
        return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetOrgUserRemoteUsers", param);
    }

    public void SetDeviceRemoteAd(int id, bool isEnabled)
    {
        SqlParameter[] param = [
            new SqlParameter("@Id", id),
                new SqlParameter("@IsEnabled", isEnabled),
            ];

        SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "SetDeviceRemoteAd", param);
    }
}

/// <summary>
/// Unlike RemoteAdDataProvider, the procedures here are called by bare name without
/// ObjectQualifier, each on a connection opened and closed within the method.
/// </summary>
public class ScheduleDataProvider(IConfiguration configuration) : DataProviderBase(configuration)
{
    /// <summary>
    /// Returns 1 for every caller when no table named SchedulerInstances exists. Otherwise the
    /// machine name and service path pair is looked up, and a result of 0 or less is treated as no
    /// row, which leads to inserting a new instance row and returning its id.
    /// </summary>
    public int GetSchedulerInstanceId(string machineName, string servicePath)
    {
        // The check matches the table name in any schema, since sys.tables is queried by name
        // alone.
        var versionCheckCommand =
            new SqlCommandBuilder().GetCommand(
                @"SELECT COUNT(*) FROM sys.tables WHERE name = 'SchedulerInstances';");

        var tableExists = versionCheckCommand.ExecuteScalar<int>(ConnectionString) > 0;
        if (!tableExists)
            return 1;

        var inputs = new
        {
            machineName,
            servicePath
        };

        var query =
            new SqlCommandBuilder()
                .AddObject(inputs)
                .GetCommand(@"SELECT TOP 1 Id FROM SchedulerInstances WHERE MachineName=@machineName AND ServicePath=@servicePath");

        var instanceId = query.ExecuteScalar<int>(ConnectionString);
        if (instanceId > 0)
            return instanceId;

        // The insert reuses the lookup's inputs, so the new row carries exactly the machine name
        // and service path that the retry lookup searches for; the scalar it returns is taken as
        // the new instance id.
        var insert =
            new SqlCommandBuilder()
                .AddObject(inputs)
                .GetInsertCommand("SchedulerInstances", "Id")
                .SelectScopeIdentity(SqlDbType.Int);

        // If the insert fails, for example because another process inserted the same pair first,
        // the lookup runs once more; when it still finds no row, the insert's error is thrown.
        try
        {
            instanceId = insert.ExecuteScalar<int>(ConnectionString);
            return instanceId;
        }
        catch
        {
            instanceId = query.ExecuteScalar<int>(ConnectionString);
            if (instanceId > 0)
                return instanceId;
            throw;
        }
    }

    /// <summary>
    /// The result depends on the affected-row count the procedure reports: more than zero gives
    /// true, and zero, or the -1 that ADO.NET returns when no count is reported, gives false. The
    /// date is sent as a DateTimeOffset, keeping its offset.
    /// </summary>
    public bool GrabNextSchedule(int instanceId, DateTimeOffset date)
    {
        using (var conn = new SqlConnection(ConnectionString))
        {
            conn.Open();
            var comm = conn.CreateCommand();
            comm.CommandText = "GrabNextSchedule";
            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.AddWithValue("@instanceId", instanceId);
            comm.Parameters.AddWithValue("@date", date);

            return comm.ExecuteNonQuery() > 0;
        }
    }

    /// <summary>
    /// Only the instance id is sent, so the procedure selects what to release by that id alone; the
    /// affected-row count is ignored.
    /// </summary>
    public void ReleaseSchedule(int instanceId)
    {
        using (var conn = new SqlConnection(ConnectionString))
        {
            conn.Open();
            var comm = conn.CreateCommand();
            comm.CommandText = "ReleaseSchedule";
            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.AddWithValue("@instanceId", instanceId);

            comm.ExecuteNonQuery();
        }
    }
}
