/*
 * Reads and writes virtual networks, VM templates and their values, and the data used to import VM
 * network settings, through the fluent SqlCommandBuilder against the provider's connection string.
 * Most methods run one command on their own connection. Deleting a network, saving a template and
 * deleting a template open a connection and a transaction themselves, so a check and its write, or
 * several writes, commit together or not at all. Template values are written and read through
 * dbo.CYNEDEXEncryptBigString and dbo.CYNEDEXDecryptBigString between OpenCYNEDEXKey and
 * CloseCYNEDEXKey calls, and ISNULL keeps the raw value whenever the function returns NULL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace TalleRex.EnterpriseServer
{
    public class VirtualizationServerDataProvider:DataProviderBase<VirtualizationServerDataProvider>
    {
        #region Get
        /// <summary>
        /// A null packageId adds no filter object, while 0 is passed as a null packageId value
        /// instead of 0; how that null is filtered is up to GetSelectCommand.
        /// </summary>
        public VirtualNetwork[] GetVirtualNetworks(int? packageId)
        {
            return new SqlCommandBuilder()
                .AddObjectIf(new { packageId = (int?)packageId == 0 ? null : packageId }, () => packageId != null)
                .GetSelectCommand("VirtualNetworks")
                .All<VirtualNetwork>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Returns the networks in every package owned by the user who owns the given package.
        /// Example: if user 7 owns packages 10 and 11, passing 10 also returns the networks
        /// allocated to 11.
        /// </summary>
        public VirtualNetwork[] GetCustomerVirtualNetworksByPackageId(int packageId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { packageId })
                .GetCommand(@"SELECT vn.*
FROM VirtualNetworks vn
JOIN Packages p ON vn.PackageId = p.PackageID
JOIN Packages u ON u.UserID = p.UserID
WHERE u.PackageID = @packageID")
                .All<VirtualNetwork>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// The left joins keep networks that have no package, with null user and package columns.
        /// The WHERE clause returns every network when packageId is null, and otherwise only that
        /// package's networks.
        /// </summary>
        public VirtualNetworkExtended[] GetVirtualNetworksExtended(int? packageId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { packageId })
                .GetCommand(@"select wn.*, u.UserID, u.Username, p.PackageName
from VirtualNetworks wn
left join Packages p ON p.PackageID = wn.PackageId
left join Users u ON u.UserID=p.UserID
where @packageId is null OR (@packageId is not null and wn.PackageId=@packageId)")
                .All<VirtualNetworkExtended>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }
        #endregion

        #region Save
        /// <summary>
        /// Id 0 means a new row: the insert returns its SCOPE_IDENTITY. Any other Id updates the
        /// row with that key and returns the Id unchanged.
        /// </summary>
        public int CreateOrUpdateVirtualNetwork(VirtualNetwork network)
        {
            if (network.Id == 0)
            {
                return new SqlCommandBuilder()
                    .AddObject(network)
                    .GetInsertCommand("VirtualNetworks", "Id")
                    .SelectScopeIdentity()
                    .ExecuteScalar<int>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
            }
            else
            {
                new SqlCommandBuilder()
                    .AddObject(network)
                    .GetUpdateCommand("VirtualNetworks", "Id")
                    .ExecuteNonQuery(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);

                return network.Id;
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Both ip and vlan are used as filter columns, so a network is matched only when both are
        /// equal.
        /// </summary>
        public VirtualNetwork GetVirtualNetworkByIpVlan(string ip, int vlan)
        {
            return new SqlCommandBuilder()
                .AddObject(new { ip, vlan })
                .GetSelectCommand("VirtualNetworks", new[] { "ip", "vlan" })
                .First<VirtualNetwork>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
        }
        #endregion

        #region Delete
        /// <summary>
        /// The check and the delete share one RepeatableRead transaction, so the rows read by the
        /// check stay locked until the delete commits. If the select on id with packageId =
        /// DBNotNull.Value finds a row, business error -1604 is thrown and the transaction is
        /// disposed without commit.
        /// </summary>
        public void DeleteVirtualNetwork(int id)
        {
            using (SqlConnection conn = new SqlConnection(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString))
            {
                conn.Open();
                using (SqlTransaction tran = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (new SqlCommandBuilder()
                        .AddObject(new { id, packageId = DBNotNull.Value })
                        .GetSelectCommand("VirtualNetworks")
                        .Any(tran))
                    {
                        throw BusinessErrorCodes.Throw(-1604);
                    }

                    new SqlCommandBuilder()
                        .AddObject(new { id })
                        .GetDeleteCommand("VirtualNetworks")
                        .ExecuteNonQuery(tran);

                    tran.Commit();
                }
            }
        }
        #endregion

        #region Get
        public VirtualNetwork GetVirtualNetwork(int id)
        {
            return new SqlCommandBuilder()
                .AddObject(new { id })
                .GetSelectCommand("VirtualNetworks")
                .First<VirtualNetwork>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
        }
        #endregion

        #region Allocate/Deallocate
        /// <summary>
        /// Overwrites PackageId for the row with this Id, whatever package it had before.
        /// </summary>
        public void AllocateVirtualNetwork(int id, int packageId)
        {
            new SqlCommandBuilder()
                .AddObject(new { id, packageId })
                .GetUpdateCommand("VirtualNetworks", new[] { "Id" })
                .ExecuteNonQuery(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
        }

        /// <summary>
        /// Sets PackageId to NULL, which lets DeleteVirtualNetwork remove the network afterwards.
        /// </summary>
        public void DeallocateVirtualNetwork(int id)
        {
            new SqlCommandBuilder()
                    .AddObject(new { id, packageId = (int?)null })
                    .GetUpdateCommand("VirtualNetworks", new[] { "Id" })
                    .ExecuteNonQuery(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
        }
        #endregion

        #region import
        /// <summary>
        /// PropertyValue is cast to VARCHAR(128), so longer names are cut to 128 characters before
        /// the grouping picks one per service.
        /// </summary>
        public Dictionary<int, string> GetServiceVmNetworks()
        {
            // Maps each SCVMM service to the VM network name found in the user settings of
            // packages on it. DISTINCT only removes repeated pairs, so when one service has two
            // different names the first row returned for it is used.
            return new SqlCommandBuilder()
                .AddObject(new { providerName = "SCVMM", settingsName="VmNetworkName", propertyName="HyperVSCVMM" })
                .GetCommand($@"
SELECT DISTINCT s.ServiceID, CAST(us.PropertyValue as VARCHAR(128)) as PropertyValue
FROM Services s
JOIN Providers p ON p.ProviderID=s.ProviderID AND p.ProviderName = @providerName
JOIN PackageServicesView ps ON PS.ServiceID = s.ServiceID
JOIN Packages pk ON pk.PackageID = ps.PackageID
JOIN UserSettings us  ON us.UserID= pk.UserID AND us.SettingsName = @settingsName
	AND us.PropertyName = @propertyName

")
                .FillDataTable(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .Rows.Cast<DataRow>()
                .GroupBy(o => (int)o["ServiceID"])
                .ToDictionary(g => g.Key, g => (string)g.First()["PropertyValue"]);
        }

        /// <summary>
        /// The LEFT JOIN finds a non-empty VmNetworkName setting, and "us.SettingsName IS NULL"
        /// then keeps only users with packages on the service who lack it. The key is opened first
        /// because the query reads UsersDecrypted.
        /// </summary>
        public UserInfo[] GetUsersForImportNetwork(int serviceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { serviceId, providerName = "SCVMM", settingsName = "VmNetworkName", propertyName = "HyperVSCVMM" })
                .GetCommand($@"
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
                .All<UserInfo>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Uses the same filter on the package owner's setting. When the user has no non-empty
        /// VmNetworkName, all of their packages on the service are returned; when the user has one,
        /// nothing is returned.
        /// </summary>
        public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { serviceId, userId, providerName = "SCVMM", settingsName = "VmNetworkName", propertyName = "HyperVSCVMM" })
                .GetCommand($@"
SELECT  DISTINCT p.PackageID, p.PackageName
FROM Packages p
JOIN PackageServicesView ps ON ps.PackageId= p.PackageId
LEFT JOIN UserSettings us ON us.UserID=p.UserID AND us.SettingsName=@settingsName AND us.PropertyName=@propertyName AND us.PropertyValue IS NOT NULL AND CAST(us.PropertyValue as varchar)<>''
WHERE 
	ps.ServiceId=@serviceId
	AND p.UserId=@userId
    AND us.SettingsName IS NULL
")
                .All<PackageInfo>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }
        #endregion

        #region VmTemplate
        public VmTemplate[] GetVmTemplates()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("VmTemplates")
                .All<VmTemplate>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// A template is returned when its ServiceId is one of the services that
        /// PackageServicesView lists for the package.
        /// </summary>
        public VmTemplate[] GetVmTemplatesByPackageId(int packageId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { packageId })
                .GetCommand(@"select vt.*
from VmTemplates vt
join PackageServicesView ps ON ps.ServiceID =vt.ServiceId
where ps.PackageID=@packageId")
                .All<VmTemplate>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Reports whether the VmTemplates table holds at least one row, without loading any
        /// template.
        /// </summary>
        public bool AnyVmTemplate()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("VmTemplates")
                .Any(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
        }

        /// <summary>
        /// Runs two queries on separate connections: the template row first, then its values, which
        /// are decrypted in SQL.
        /// </summary>
        public VmTemplate GetVmTemplateById(int id)
        {
            var template = new SqlCommandBuilder()
                .AddObject(new { id })
                .GetSelectCommand("VmTemplates")
                .First<VmTemplate>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);

            template.Values = new SqlCommandBuilder()
                .AddObject(new { templateId = id })
                .GetCommand($@"
exec dbo.OpenCYNEDEXKey;
SELECT 
    ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value) as Value,
    TemplateId, KeyId, AllowUserControl
FROM VmTemplateValues WHERE TemplateId=@templateId
exec dbo.CloseCYNEDEXKey;")
                .All<VmTemplateValue>(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString)
                .ToList();

            return template;
        }

        /// <summary>
        /// Saves the template row and then makes its stored values match template.Values, all in
        /// one transaction. template.Values must not be null, because FirstOrDefault throws on a
        /// null source.
        /// </summary>
        public int SetVmTemplate(VmTemplate template)
        {
            using (SqlConnection conn = new SqlConnection(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString))
            {
                conn.Open();
                using (SqlTransaction tran = conn.BeginTransaction())
                {
                    var cmd = new SqlCommandBuilder()
                        .AddObject(new
                        {
                            template.Id,
                            template.Name,
                            template.ScvmmTemplaetId,
                            template.FileTemplateName,
                            template.HostingAddonId,
                            template.ServiceId
                        });

                    if (template.Id == 0)
                    {
                        // The new identity is written back onto the template before the values
                        // loop, so the value rows are stored under it.
                        template.Id = cmd.GetInsertCommand("VmTemplates", "Id").SelectScopeIdentity().ExecuteScalar<int>(tran);
                    }
                    else
                    {
                        cmd.AddObject(new
                        {
                            template.Id,
                            template.FileTemplateName,
                            template.HostingAddonId,
                            template.ServiceId,
                            template.Name,
                            template.ScvmmTemplaetId
                        });

                        cmd.GetUpdateCommand("VmTemplates", "Id")
                           .ExecuteNonQuery(tran);
                    }

                    // Every key of the VmTemplateParameterKey enum is visited. Example: if Values
                    // holds entries for only two keys, those two rows are updated or inserted, and
                    // the rows for every other key are deleted.
                    foreach (VmTemplateParameterKey key in Enum.GetValues(typeof(VmTemplateParameterKey)))
                    {
                        // When Values has more than one entry for the same key, only the first one
                        // is saved.
                        VmTemplateValue val = template.Values.FirstOrDefault(o => o.KeyId == key);
                        if (val != null)
                        {
                            // Updates the row if (TemplateId, KeyId) already exists and inserts it
                            // otherwise, encrypting the value in both cases. SQL Server parameter
                            // names are case-insensitive, so keyId and value bind to @KeyId and
                            // @Value.
                            new SqlCommandBuilder()
                                .AddObject(new
                                {
                                    TemplateId = template.Id,
                                    keyId = key,
                                    value = val.Value,
                                    val.AllowUserControl
                                })
                                .GetCommand($@"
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
                            // A key with no entry in Values has its stored row removed, so
                            // clearing a value deletes it from the database.
                            new SqlCommandBuilder()
                                .AddObject(new
                                {
                                    TemplateId = template.Id,
                                    keyId = key
                                })
                                .GetCommand("DELETE FROM VmTemplateValues WHERE TemplateId=@templateId AND KeyId=@KeyId")
                                .ExecuteNonQuery(tran);
                        }
                    }

                    // Nothing is committed unless every step above finished; an exception disposes
                    // the transaction uncommitted.
                    tran.Commit();

                    return template.Id;
                }
            }
        }

        /// <summary>
        /// Deletes the template's value rows before the template row, in one transaction, so either
        /// both go or neither does.
        /// </summary>
        public void DeleteVmTemplate(int id)
        {
            using (SqlConnection conn = new SqlConnection(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString))
            {
                conn.Open();
                using (SqlTransaction tran = conn.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            TemplateId = id
                        })
                        .GetDeleteCommand("VmTemplateValues", "TemplateId")
                        .ExecuteNonQuery(tran);

                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            Id = id
                        })
                        .GetDeleteCommand("VmTemplates", "Id")
                        .ExecuteNonQuery(tran);
                    
                    tran.Commit();
                }
            }
        }
        #endregion



        /// <summary>
        /// Reads the ServiceId column of the service item with this ItemId and casts the scalar
        /// result straight to int.
        /// </summary>
        public int GetServiceIdByItemId(int itemId)
        {
            return (int)new SqlCommandBuilder()
                .AddObject(new { itemId })
                .GetCommand("SELECT ServiceId FROM ServiceItems WHERE ItemId=@itemId")
                .ExecuteScalar(DataProviderBase<VirtualizationServerDataProvider>.ConnectionString);
        }
    }
}
