/*
 * Reads and writes virtual network and VM template records in SQL Server through a fluent
 * SqlCommandBuilder, whose anonymous objects supply the command parameters. Networks can be
 * listed, paged with an allowlisted filter and sort, created or updated, assigned to or released
 * from a package, and deleted only while unassigned. A template is stored as one header row plus a
 * value row per parameter key, written through a database encryption function. Writes and reads of
 * encrypted values open the database key before the statement and close it after. Each method
 * opens its own connection from the base class connection string, so calls share no state beyond
 * the static column allowlist.
 */
using System;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Packages;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Base.Users;
using System.Linq;
using System.Data;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public class VirtualizationServerDataProvider : DataProviderBase
    {
        public VirtualizationServerDataProvider(IConfiguration configuration) : base(configuration)
        {
        }

        #region Networks
        public VirtualNetwork[] GetVirtualNetworks(int? packageId)
        {
            // Three cases: null adds no parameters, so every network is returned; 0 is turned into
            // a null packageId parameter; any other value, for example 7, limits the rows to
            // package 7.
            return new SqlCommandBuilder()
                .AddObjectIf(new {packageId = packageId == 0 ? null: packageId}, () => packageId.HasValue)
                .GetSelectCommand("VirtualNetworks")
                .All<VirtualNetwork>( ConnectionString)
                .ToArray();
        }

        public VirtualNetwork[] GetCustomerVirtualNetworksByPackageId(int packageId)
        {
            // The self-join on Packages widens the scope from one package to its owner: for
            // package 5 owned by user 12, the networks of all of user 12's packages are returned.
            return new SqlCommandBuilder()
                .AddObject(new { packageId })
                .GetCommand(@"SELECT vn.*
FROM VirtualNetworks vn
JOIN Packages p ON vn.PackageId = p.PackageID
JOIN Packages u ON u.UserID = p.UserID
WHERE u.PackageID = @packageID")
                .All<VirtualNetwork>( ConnectionString)
                .ToArray();
        }

        // Allowlist mapping: caller-supplied sort/filter names map to server-known
        // column expressions. The caller string is never concatenated in.
        private static readonly Dictionary<string, string> ExtendedColumns = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Id"] = "wn.Id",
            ["Ip"] = "wn.Ip",
            ["Comment"] = "wn.Comment",
            ["Vlan"] = "wn.Vlan",
            ["PackageId"] = "wn.PackageId",
            ["UserId"] = "u.UserID",
            ["UserName"] = "u.Username",
            ["PackageName"] = "p.PackageName",
        };

        // Builds the full pagination query from allowlisted components. Pure (no I/O):
        // returns the SQL text for a given input shape so the allowlist enforcement is
        // directly testable without a database.
        public static string BuildExtendedQuery(bool hasPackageId, string filterColumn, bool hasFilterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            // Stays null when no filter column is given, which later selects the combined
            // Ip-or-Comment search.
            string filterColumnExpr = null;
            if (!string.IsNullOrEmpty(filterColumn))
            {
                // The guard checks the name against the allowlist keys, and only a name it returns
                // is used for the dictionary lookup. Since the dictionary ignores case, "ip" and
                // "IP" both resolve to wn.Ip.
                string safeFilter = SqlInputGuard.AllowedColumnOrEmpty(filterColumn, ExtendedColumns.Keys);
                if (safeFilter.Length == 0)
                    throw new ArgumentException("Invalid filter column.", nameof(filterColumn));
                filterColumnExpr = ExtendedColumns[safeFilter];
            }

            // OFFSET and FETCH are only valid after an ORDER BY in SQL Server, so a default column
            // keeps the query valid when no sort is requested.
            string sortColumnExpr = "wn.Id"; // safe default
            if (!string.IsNullOrEmpty(sortColumn))
            {
                string safeSort = SqlInputGuard.AllowedSortOrEmpty(sortColumn, ExtendedColumns.Keys);
                if (safeSort.Length == 0)
                    throw new ArgumentException("Invalid sort column.", nameof(sortColumn));
                // The split expects the guard's result to be a column, a space and a direction.
                // For "UserName DESC", colPart is "UserName", which maps to u.Username, and
                // dirPart keeps its leading space, giving "u.Username DESC".
                int spaceIdx = safeSort.IndexOf(' ');
                string colPart = safeSort.Substring(0, spaceIdx);
                string dirPart = safeSort.Substring(spaceIdx);
                sortColumnExpr = ExtendedColumns[colPart] + dirPart;
            }

            // Conditions are collected and joined with AND, so a package scope and a text filter
            // must both match, and with neither the WHERE clause is omitted.
            var whereConditions = new List<string>();
            if (hasPackageId)
                whereConditions.Add("wn.PackageId = @packageId");
            if (hasFilterValue)
            {
                // No wildcards are added here, so a filter value without % or _ matches only whole
                // values exactly.
                string filterPredicate = filterColumnExpr != null
                    ? $"{filterColumnExpr} LIKE @filterValue"
                    : "(wn.Ip LIKE @filterValue OR wn.Comment LIKE @filterValue)";
                whereConditions.Add(filterPredicate);
            }

            string whereClause = whereConditions.Count > 0
                ? "where " + string.Join(" AND ", whereConditions)
                : string.Empty;

            // Only allowlisted expressions and the two integers are placed into the text, while
            // the package id and filter value stay as parameters. The left joins keep networks
            // that have no package, with null user and package columns.
            return $@"select wn.*, u.UserID, u.Username, p.PackageName
from VirtualNetworks wn
left join Packages p ON p.PackageID = wn.PackageId
left join Users u ON u.UserID=p.UserID
{whereClause}
order by {sortColumnExpr}
offset {startRow} rows
fetch next {maximumRows} rows only";
        }

        public VirtualNetworkExtended[] GetVirtualNetworksExtended(int? packageId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            // Passing only presence flags into the query builder keeps the SQL shape independent
            // of the actual values, which travel as parameters.
            string cmdText = BuildExtendedQuery(
                packageId.HasValue,
                filterColumn,
                !string.IsNullOrEmpty(filterValue),
                sortColumn,
                startRow,
                maximumRows);

            // Both parameters are always supplied, even when the generated text does not reference
            // them.
            return new SqlCommandBuilder()
                .AddObject(new { packageId, filterValue })
                .GetCommand(cmdText)
                .All<VirtualNetworkExtended>(ConnectionString)
                .ToArray();
        }

        public int CreateOrUpdateVirtualNetwork(VirtualNetwork network)
        {
            // An Id of 0 marks a new row. The insert returns SCOPE_IDENTITY as the new key, and an
            // update returns the caller's own Id unchanged.
            if (network.Id == 0)
            {
                return new SqlCommandBuilder()
                    .AddObject(network)
                    .GetInsertCommand("VirtualNetworks", "Id")
                    .SelectScopeIdentity(SqlDbType.Int)
                    .ExecuteScalar<int>(ConnectionString);
            }
            else
            {
                new SqlCommandBuilder()
                    .AddObject(network)
                    .GetUpdateCommand("VirtualNetworks", "Id")
                    .ExecuteNonQuery(ConnectionString);
            }
            return network.Id;
        }

        public VirtualNetwork GetVirtualNetworkByIpVlan(string ip, int vlan)
        {
            // If several rows share the same ip and vlan, only the first one read is returned.
            return new SqlCommandBuilder()
                .AddObject(new { ip, vlan })
                .GetSelectCommand("VirtualNetworks", "ip", "vlan")
                .First<VirtualNetwork>(ConnectionString);
        }

        public void DeleteVirtualNetwork(int id)
        {
            // Repeatable read keeps the rows read by the allocation check locked until commit, so
            // a package cannot be assigned between the check and the delete.
            using (var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                // The discarded read of Connection comes before Transaction is taken; keep this
                // order when changing the unit of work usage.
                _ = uow.Connection;
                using (var tran = uow.Transaction)
                {
                    //check for exising assignment
                    bool allocated = new SqlCommandBuilder()
                        .AddObject(new { id = id, packageId = DBNotNull.Value })
                        .GetSelectCommand("VirtualNetworks")
                        .Any(tran);

                    // An assigned network raises business error -1604. The transaction is then
                    // disposed without commit, so nothing is deleted.
                    if (allocated)
                        throw BusinessErrorCodes.Exception(-1604);

                    new SqlCommandBuilder()
                        .AddObject(new { id })
                        .GetDeleteCommand("VirtualNetworks")
                        .ExecuteNonQuery(tran);

                    tran.Commit();
                }
            }
        }

        public VirtualNetwork GetVirtualNetwork(int id)
        {
            return new SqlCommandBuilder()
                .AddObject(new { id })
                .GetSelectCommand("VirtualNetworks")
                .First<VirtualNetwork>(ConnectionString);
        }

        public int? GetVirtualNetworkPackageId(int id)
        {
            // The null-conditional yields null both when no network has this id and when the
            // network is unassigned.
            return new SqlCommandBuilder()
                .AddObject(new { id })
                .GetSelectCommand("VirtualNetworks")
                .First<VirtualNetworkExtended>(ConnectionString)?.PackageId;
        }

        public void AllocateVirtualNetwork(int id, int packageId)
        {
            // The assignment overwrites any existing packageId without checking it first.
            new SqlCommandBuilder()
                .AddObject(new { id, packageId })
                .GetUpdateCommand("VirtualNetworks", "Id")
                .ExecuteNonQuery(ConnectionString);
        }

        public void DeallocateVirtualNetwork(int id)
        {
            // default(int?) writes NULL to packageId, which is the state the deletion check treats
            // as unassigned.
            new SqlCommandBuilder()
                .AddObject(new { id, packageId = default(int?) })
                .GetUpdateCommand("VirtualNetworks", "Id")
                .ExecuteNonQuery(ConnectionString);
        }

        /// <summary>
        /// Each service maps to every distinct setting value of its users, so a service whose users
        /// hold different networks lists them all.
        /// </summary>
        public ILookup<int, string> GetServiceVmNetworks()
        {
            // The cast truncates setting values longer than 128 characters. Services whose users
            // have no such setting are absent from the lookup, and reading a missing key gives an
            // empty sequence.
            return new SqlCommandBuilder()
                .AddObject( new { providerName = "HyperVSCVMM", settingsName = UserSettings.SCVMM, propertyName = "VmNetworkName"})
                .GetCommand(@"
SELECT DISTINCT s.ServiceID, CAST(us.PropertyValue as VARCHAR(128)) as PropertyValue
FROM Services s
JOIN Providers p ON p.ProviderID=s.ProviderID AND p.ProviderName = @providerName
JOIN PackageServicesView ps ON PS.ServiceID = s.ServiceID
JOIN Packages pk ON pk.PackageID = ps.PackageID
JOIN UserSettings us  ON us.UserID= pk.UserID AND us.SettingsName = @settingsName
	AND us.PropertyName = @propertyName

")
                .FillDataTable(ConnectionString).Rows
                .Cast<global::System.Data.DataRow>()
                .ToLookup(o => (int) o["ServiceID"], o=> (string) o["PropertyValue"]);
        }

        public UserInfo[] GetUsersForImportNetwork(int serviceId)
        {
            // The left join with the IS NULL test keeps only users who have a package on the
            // service but no non-empty network name setting. That makes them the users who still
            // lack an imported network. The key is opened because the users view exposes decrypted
            // columns.
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    serviceId = serviceId,
                    settingsName = UserSettings.SCVMM,
                    propertyName = "VmNetworkName",
                    propertyValue = "HyperVSCVMM"
                })
                .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT  DISTINCT u.Username, u.UserID, u.RoleID, u.StatusId
FROM UsersDecrypted u
JOIN Packages p ON p.UserID = u.UserID
JOIN PackageServicesView ps ON ps.PackageId= p.PackageId
LEFT JOIN UserSettings us ON us.UserID=u.UserID AND us.SettingsName=@settingsName AND us.PropertyName=@propertyName AND us.PropertyValue IS NOT NULL AND CAST(us.PropertyValue as varchar)<>''
WHERE 
	ps.ServiceId=@serviceId
    AND us.SettingsName IS NULL
exec dbo.CloseCYNEDEXKey;

")
                .All<UserInfo>(ConnectionString)
                .ToArray();
        }

        public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId)
        {
            // The same filter as the user query, limited to one user's packages on the service,
            // lists the packages whose owner has no network name setting yet.
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    serviceId = serviceId,
                    userId = userId,
                    settingsName = UserSettings.SCVMM,
                    propertyName = "VmNetworkName",
                    propertyValue = "HyperVSCVMM"
                })
                .GetCommand(@"
SELECT  DISTINCT p.PackageID, p.PackageName
FROM Packages p
JOIN PackageServicesView ps ON ps.PackageId= p.PackageId
LEFT JOIN UserSettings us ON us.UserID=p.UserID AND us.SettingsName=@settingsName AND us.PropertyName=@propertyName AND us.PropertyValue IS NOT NULL AND CAST(us.PropertyValue as varchar)<>''
WHERE 
	ps.ServiceId=@serviceId
	AND p.UserId=@userId
    AND us.SettingsName IS NULL
")
                .All<PackageInfo>(ConnectionString)
                .ToArray();
        }

        #endregion Networks

        #region Templates
        public VmTemplate[] GetVmTemplates()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("VmTemplates")
                .All<VmTemplate>( ConnectionString)
                .ToArray();
        }

        public VmTemplate[] GetVmTemplatesByPackageId(int packageId)
        {
            // Templates reach a package through its services: every template whose service appears
            // in the package's service view is returned.
            return new SqlCommandBuilder()
                .AddObject(new {packageId })
                .GetCommand(@"select vt.*
from VmTemplates vt
join PackageServicesView ps ON ps.ServiceID =vt.ServiceId
where ps.PackageID=@packageId")
                .All<VmTemplate>( ConnectionString)
                .ToArray();
        }

        public bool AnyVmTemplate()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("VmTemplates")
                .Any(ConnectionString);
        }

        public VmTemplate GetVmTemplateById(int id)
        {
            var ret = new SqlCommandBuilder()
                .AddObject(new { id })
                .GetSelectCommand("VmTemplates")
                .First<VmTemplate>(ConnectionString);

            // ISNULL falls back to the stored text when decryption yields NULL, so values written
            // without encryption are still returned.
            ret.Values = new SqlCommandBuilder()
                .AddObject(new { templateId = id })
                .GetCommand(@"
exec dbo.OpenCYNEDEXKey;
SELECT 
    ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value) as Value,
    TemplateId, KeyId, AllowUserControl
FROM VmTemplateValues WHERE TemplateId=@templateId
exec dbo.CloseCYNEDEXKey;")
                .All<VmTemplateValue>(ConnectionString)
                .ToList();

            return ret;
        }

        public int SetVmTemplate(VmTemplate template)
        {
            // The header row and all value rows are written in one transaction, so a failure part
            // way leaves the previous template unchanged.
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    var cmd = new SqlCommandBuilder()
                        .AddObject(new
                            {
                                id = template.Id,
                                name = template.Name,
                                scvmmTemplateId = template.ScvmmTemplaetId,
                                fileTemplateName = template.FileTemplateName,
                                hostingAddonId = template.HostingAddonId,
                                serviceId = template.ServiceId
                            }
                        );

                    // Id 0 inserts the header and writes the new identity back into the template,
                    // so the value rows below use the new key.
                    if (template.Id == 0)
                    {
                        template.Id = cmd.GetInsertCommand("VmTemplates", "Id")
                            .SelectScopeIdentity(SqlDbType.Int)
                            .ExecuteScalar<int>(tran);
                    }
                    else
                    {
                        cmd.AddObject(new
                            {
                                id = template.Id,
                                fileTemplateName = template.FileTemplateName,
                                hostingAddonId = template.HostingAddonId,
                                serviceId = template.ServiceId,
                                name = template.Name,
                                scvmmTemplateId = template.ScvmmTemplaetId
                            }
                        ).GetUpdateCommand("VmTemplates", "Id")
                            .ExecuteNonQuery(tran);
                    }

                    // Every key in the enum is visited, not just those present in Values. A key
                    // with a value is inserted or updated, and a key without one has its row
                    // deleted. For example, a template whose Values list holds only one key ends
                    // with exactly that one value row.
                    foreach (VmTemplateParameterKey key in Enum.GetValues(typeof(VmTemplateParameterKey)))
                    {
                        // When Values holds the same key more than once, only the first entry is
                        // stored.
                        var value = template.Values.FirstOrDefault(o => o.KeyId == key);
                        if (value != null)
                        {
                            // The check for an existing row chooses between update and insert, so
                            // saving twice never duplicates a key. The value is encrypted when the
                            // function returns non-NULL and stored as given otherwise.
                            new SqlCommandBuilder()
                                .AddObject(new
                                    {
                                        templateId = template.Id,
                                        keyId = key,
                                        value = value.Value,
                                        allowUserControl = value.AllowUserControl
                                    }
                                ).GetCommand(@"
exec dbo.OpenCYNEDEXKey;
IF  EXISTS(SELECT * FROM VmTemplateValues WHERE TemplateId=@TemplateId AND KeyId=@KeyId)
BEGIN 
    UPDATE VmTemplateValues SET Value=ISNULL(dbo.CYNEDEXEncryptBigString(@Value), @Value), AllowUserControl=@AllowUserControl WHERE  TemplateId=@TemplateId AND KeyId=@KeyId
END
ELSE BEGIN
    INSERT INTO VmTemplateValues(TemplateId, KeyId, Value, AllowUserControl) VALUES (@TemplateId, @KeyId, ISNULL(dbo.CYNEDEXEncryptBigString(@Value), @Value), @AllowUserControl);
END
exec dbo.CloseCYNEDEXKey;

")
                                .ExecuteNonQuery(tran);
                        }
                        else
                        {
                            new SqlCommandBuilder()
                                .AddObject(new {templateId = template.Id, keyId = key})
                                .GetCommand(@"DELETE FROM VmTemplateValues WHERE TemplateId=@templateId AND KeyId=@KeyId")
                                .ExecuteNonQuery(tran);
                        }
                    }
                    // The id is returned after commit, so callers of an insert receive the
                    // identity assigned to the new row.
                    tran.Commit();
                    return template.Id;
                }
            }
        }

        public void DeleteVmTemplate(int id)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    // Value rows are deleted before their header within one transaction, so no
                    // value rows are left pointing at a missing template.
                    new SqlCommandBuilder()
                        .AddObject(new {TemplateId = id})
                        .GetDeleteCommand("VmTemplateValues", "TemplateId")
                        .ExecuteNonQuery(tran);

                    new SqlCommandBuilder()
                        .AddObject(new {Id = id})
                        .GetDeleteCommand("VmTemplates", "Id")
                        .ExecuteNonQuery(tran);

                    tran.Commit();
                }
            }
        }


        public int GetServiceIdByItemId(int itemId)
        {
            // The cast unboxes the scalar directly. If no ServiceItems row has this itemId, the
            // scalar is null and the cast throws, so the item must exist.
            return (int) new SqlCommandBuilder()
                .AddObject(new {itemId})
                .GetCommand("SELECT ServiceId FROM ServiceItems WHERE ItemId=@itemId")
                .ExecuteScalar(ConnectionString);
        }
        #endregion
    }
}
