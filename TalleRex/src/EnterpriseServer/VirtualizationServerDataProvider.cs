using TalleRex.CoreEnterpriseServer;
using Microsoft.ApplicationBlocks.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Represents a data provider for virtualization servers.
	/// </summary>
	public class VirtualizationServerDataProvider : DataProviderBase<VirtualizationServerDataProvider>
	{
		/// <summary>
		/// Retrieves a list of virtual networks for a given package ID.
		/// </summary>
		/// <param name="packageId">The ID of the package.</param>
		/// <returns>An array of virtual networks.</returns>
		[Obsolete("")]
		public VirtualNetwork[] GetVirtualNetworks(int? packageId)
		{
			// If a package ID is given, a value of 0 is turned into null, so 0 selects networks
			// with no package. With no package ID, no filter is added and every network is
			// returned.
			return new SqlCommandBuilder()
				.AddObjectIf(new { packageId = packageId == 0 ? null : packageId }, () => packageId.HasValue)
				.GetSelectCommand("VirtualNetworks")
				.All<VirtualNetwork>(ConnectionString)
				.ToArray();
		}

        /// <summary>
        /// Retrieves the customer network based on the package ID.
        /// </summary>
        /// <param name="packageId">The ID of the package.</param>
        /// <returns>An array of VirtualNetwork objects representing the custom networks.</returns>
        public VirtualNetwork[] GetCustomerVirtualNetworksByPackageId(int packageId)
        {
            // Returns networks from every package owned by the same user as the given package, not
            // only networks of that package. It does this by joining Packages twice on UserID.
            return new SqlCommandBuilder()
                .AddObject(new { packageId })
                .GetCommand("SELECT vn.*\nFROM VirtualNetworks vn\nJOIN Packages p ON vn.PackageId = p.PackageID\nJOIN Packages u ON u.UserID = p.UserID\nWHERE u.PackageID = @packageID")
                .All<VirtualNetwork>(ConnectionString)
                .ToArray();
        }
		/// <summary>
		/// Passing null returns all networks. Owner columns are filled from left joins, so they are
		/// null for networks that are not allocated to any package.
		/// </summary>
		public VirtualNetworkExtended[] GetVirtualNetworksExtended(int? packageId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { packageId })
				.GetCommand(
				@"select wn.*, u.UserID, u.Username, p.PackageName
from VirtualNetworks wn
left join Packages p ON p.PackageID = wn.PackageId
left join Users u ON u.UserID=p.UserID
where @packageId is null OR (@packageId is not null and wn.PackageId=@packageId)"
				)
				.All<VirtualNetworkExtended>(ConnectionString)
				.ToArray();
		}

		/// <summary>
		/// Creates or updates a virtual network based on the provided VirtualNetwork object.
		/// </summary>
		/// <param name="network">The VirtualNetwork object to create or update.</param>
		/// <returns>
		/// The ID of the created or updated virtual network.
		/// </returns>
		public int CreateOrUpdateVirtualNetwork(VirtualNetwork network)
		{
			// An ID of 0 means the network is new. The insert leaves out the Id column and returns
			// SCOPE_IDENTITY; any other ID updates that row.
			if (network.Id == 0)
			{
				return new SqlCommandBuilder()
					.AddObject(network)
					.GetInsertCommand("VirtualNetworks", nameof(network.Id))
					.SelectScopeIdentity(SqlDbType.Int)
					.ExecuteScalar<int>(ConnectionString);
			}
			else
			{
				new SqlCommandBuilder()
					.AddObject(network)
					.GetUpdateCommand("VirtualNetworks", nameof(network.Id))
					.ExecuteNonQuery(ConnectionString);

				return network.Id;
			}
		}

		/// <summary>
		/// Retrieves a virtual network based on the specified IP address and VLAN.
		/// </summary>
		/// <param name="ip">The IP address of the virtual network.</param>
		/// <param name="vlan">The VLAN of the virtual network.</param>
		/// <returns>
		/// The virtual network that matches the specified IP address and VLAN, or null if no matching virtual network is found.
		/// </returns>
		public VirtualNetwork GetVirtualNetworkByIpVlan(string ip, int vlan)
		{
			// Looks up a network by its ip and vlan columns together. Returns the first match if
			// several rows share the pair.
			return new SqlCommandBuilder()
				.AddObject(new { ip, vlan })
				.GetSelectCommand("VirtualNetworks", nameof(ip), nameof(vlan))
				.First<VirtualNetwork>(ConnectionString);
		}

		/// <summary>
		/// Deletes a virtual network with the specified ID from the database.
		/// </summary>
		/// <param name="id">The ID of the virtual network to delete.</param>
		/// <exception cref="BusinessErrorCodes">Thrown if the specified virtual network is still in use.</exception>
		public void DeleteVirtualNetwork(int id)
		{
			// RepeatableRead keeps the row read by the in-use check locked until commit, so the
			// network cannot be allocated between the check and the delete.
			using (var sqlConnection = new SqlConnection(ConnectionString))
			{
				sqlConnection.Open();

				using (var trans = sqlConnection.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					// A network that still has a package ID is in use. Deleting it fails with
					// business error -1604, and the transaction is not committed.
					if (new SqlCommandBuilder()
						.AddObject(new { id, packageId = DBNotNull.Value })
						.GetSelectCommand("VirtualNetworks")
						.Any(trans))
						throw BusinessErrorCodes.Throw(-1604);

					new SqlCommandBuilder()
						.AddObject(new { id })
						.GetDeleteCommand("VirtualNetworks")
						.ExecuteNonQuery(trans);

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Retrieves a virtual network by its ID.
		/// </summary>
		/// <param name="id">The ID of the virtual network.</param>
		/// <returns>The virtual network with the specified ID, or null if not found.</returns>
		public VirtualNetwork GetVirtualNetwork(int id)
		{
			return new SqlCommandBuilder()
				.AddObject(new { id })
				.GetSelectCommand("VirtualNetworks")
				.First<VirtualNetwork>(ConnectionString);
		}

		/// <summary>
		/// Allocates a virtual network to a package.
		/// </summary>
		/// <param name="id">The ID of the virtual network.</param>
		/// <param name="packageId">The ID of the package.</param>
		public void AllocateVirtualNetwork(int id, int packageId)
		{
			// Only Id and PackageId are in the object, so the update changes the package link
			// alone and leaves the other columns as they are.
			new SqlCommandBuilder()
				.AddObject(new { id, packageId })
				.GetUpdateCommand("VirtualNetworks", nameof(VirtualNetwork.Id))
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// Deallocates a virtual network by setting its PackageId to null.
		/// </summary>
		/// <param name="id">The ID of the virtual network to deallocate.</param>
		public void DeallocateVirtualNetwork(int id)
		{
			// The cast to int? gives the property a type, so PackageId is written as NULL.
			new SqlCommandBuilder()
				.AddObject(new { id, packageId = (int?)null })
				.GetUpdateCommand("VirtualNetworks", nameof(VirtualNetwork.Id))
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// Retrieves a dictionary of service VM networks.
		/// </summary>
		/// <returns>A dictionary where the key is an integer representing the service ID and the value is a string representing the VM network name.</returns>
		public Dictionary<int, String> GetServiceVmNetworks()
		{
			// Maps each SCVMM service to the VmNetworkName setting of the users whose packages use
			// it. If one service maps to two different values, the first row returned for it is
			// used, because DISTINCT only removes pairs that are exactly the same.
			return
				new SqlCommandBuilder()
				.AddObject(new { providerName = "SCVMM", settingsName = "VmNetworkName", propertyName = "HyperVSCVMM" })
				.GetCommand(@"
SELECT DISTINCT s.ServiceID, CAST(us.PropertyValue as VARCHAR(128)) as PropertyValue
FROM Services s
JOIN Providers p ON p.ProviderID=s.ProviderID AND p.ProviderName = @providerName
JOIN PackageServicesView ps ON PS.ServiceID = s.ServiceID
JOIN Packages pk ON pk.PackageID = ps.PackageID
JOIN UserSettings us  ON us.UserID= pk.UserID AND us.SettingsName = @settingsName
	AND us.PropertyName = @propertyName

")
					.FillDataTable(ConnectionString).Rows.Cast<DataRow>()
				.GroupBy(o => (int)o["ServiceID"])
				.ToDictionary(
						g => g.Key,
						g => (string)g.First()["PropertyValue"]);
		}

		/// <summary>
		/// Retrieves an array of users for importing network.
		/// </summary>
		/// <param name="serviceId">The service id.</param>
		/// <returns>The array of UserInfo objects.</returns>
		public UserInfo[] GetUsersForImportNetwork(int serviceId)
		{
			// Lists users with a package on the service who have no non-empty VmNetworkName
			// setting; the left join plus the IS NULL test keeps only unmatched users. The key is
			// opened before the query because UsersDecrypted needs it.
			return new SqlCommandBuilder()
				.AddObject(new { serviceId, providerName = "SCVMM", settingsName = "VmNetworkName", propertyName = "HyperVSCVMM" })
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

		/// <summary>
		/// Retrieves the packages for importing network based on the specified service id and user id.
		/// </summary>
		/// <param name="serviceId">The service id.</param>
		/// <param name="userId">The user id.</param>
		/// <returns>The array of PackageInfo objects.</returns>
		public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId)
		{
			// Same rule as for users, but for the packages of one user: a package qualifies only
			// when its owner has no non-empty VmNetworkName setting.
			return new SqlCommandBuilder()
				.AddObject(new
				{
					serviceId, userId, providerName = "SCVMM", settingsName = "VmNetworkName",
					propertyName = "HyperVSCVMM",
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

		/// <summary>
		/// Retrieves an array of VM templates from the database.
		/// </summary>
		/// <returns>An array of VM templates.</returns>
		public VmTemplate[] GetVmTemplates()
		{
			return new SqlCommandBuilder()
				.GetSelectCommand("VmTemplates")
				.All<VmTemplate>(ConnectionString)
				.ToArray();
		}

		/// <summary>
		/// Retrieves an array of virtual machine templates based on the provided package ID.
		/// </summary>
		/// <param name="packageId">The ID of the package.</param>
		/// <returns>An array of virtual machine templates.</returns>
		public VmTemplate[] GetVmTemplatesByPackageId(int packageId)
		{
			// Joining to PackageServicesView returns the templates of every service that the
			// package uses.
			return new SqlCommandBuilder()
				.AddObject(new { packageId })
				.GetCommand(@"select vt.*
from VmTemplates vt
join PackageServicesView ps ON ps.ServiceID =vt.ServiceId
where ps.PackageID=@packageId")
				.All<VmTemplate>(ConnectionString)
				.ToArray();
		}

		/// <summary>
		/// Checks if there is any VM template stored in the database.
		/// </summary>
		/// <returns>True if there is at least one VM template, otherwise false.</returns>
		public bool AnyVmTemplate()
		{
			return new SqlCommandBuilder()
				.GetSelectCommand("VmTemplates")
				.Any(ConnectionString);
		}

		/// <summary>
		/// Retrieves a VM template by its ID.
		/// </summary>
		/// <param name="id">The ID of the VM template.</param>
		/// <returns>The retrieved VM template.</returns>
		public VmTemplate GetVmTemplateById(int id)
		{
			// First is expected to give null when no row matches, and then the next assignment
			// throws.
			var res = new SqlCommandBuilder()
				.AddObject(new { id })
				.GetSelectCommand("VmTemplates")
				.First<VmTemplate>(ConnectionString);

			// Values are stored encrypted. ISNULL falls back to the raw value when decryption
			// returns null, so values stored in plain text are still read.
			res.Values =
				new SqlCommandBuilder()
				.AddObject(new { templateId = id })
				.GetCommand(
				@"
exec dbo.OpenCYNEDEXKey;
SELECT 
    ISNULL(dbo.CYNEDEXDecryptBigString(Value), Value) as Value,
    TemplateId, KeyId, AllowUserControl
FROM VmTemplateValues WHERE TemplateId=@templateId
exec dbo.CloseCYNEDEXKey;")
				.All<VmTemplateValue>(ConnectionString)
				.ToList();

			return res;
		}

		/// <summary>
		/// Sets a virtual machine template.
		/// </summary>
		/// <param name="template">The virtual machine template to set.</param>
		/// <returns>The ID of the set template.</returns>
		public int SetVmTemplate(VmTemplate template)
		{
			using (var sqlConnection = new SqlConnection(ConnectionString))
			{
				sqlConnection.Open();

				using (var trans =
				       sqlConnection.BeginTransaction())
				{
					// One builder supplies the insert for a new template. For an existing
					// template, a second object with the same fields is added before the update.
					var qb = new SqlCommandBuilder().AddObject(new
					{
						template.Id, template.Name, template.ScvmmTemplaetId, template.FileTemplateName,
						template.HostingAddonId, template.ServiceId,
					});

					if (template.Id == 0)
					{
						template.Id = qb.GetInsertCommand("VmTemplates", nameof(template.Id))
												.SelectScopeIdentity(SqlDbType.Int)
											.ExecuteScalar<int>(trans);
					}
					else
					{
						qb.AddObject(new
							{
								template.Id, template.FileTemplateName, template.HostingAddonId, template.ServiceId,
								template.Name, template.ScvmmTemplaetId,
							})
							.GetUpdateCommand("VmTemplates", nameof(template.Id)).ExecuteNonQuery(trans);
					}


					// Every key of VmTemplateParameterKey is visited. Keys missing from
					// template.Values are deleted, so after the save the stored values match the
					// list exactly. Duplicate keys in the list use only the first entry.
					foreach (var key in Enum.GetValues(typeof(VmTemplateParameterKey)))
					{
						var value = template.Values.FirstOrDefault(o => o.KeyId == (VmTemplateParameterKey)key);

						if (value != null)
						{
							// Either updates or inserts one value, encrypting it. If encryption
							// returns null, the raw value is stored.
							new SqlCommandBuilder().AddObject(new
								{
									TemplateId = template.Id,
									KeyId = (VmTemplateParameterKey)key,
									value.Value,
									value.AllowUserControl,
								})
								.GetCommand(
								@"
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
								.ExecuteNonQuery(trans);
						}
						else
						{
							new SqlCommandBuilder().AddObject(new
									{ TemplateId = template.Id, KeyId = (VmTemplateParameterKey)key })
									.GetCommand("DELETE FROM VmTemplateValues WHERE TemplateId=@templateId AND KeyId=@KeyId").ExecuteNonQuery(trans);
						}
					}

					// The template row and all of its values are committed together. An exception
					// before this point rolls back everything, including a new insert.
					trans.Commit();
					return template.Id;
				}
			}
		}

		/// <summary>
		/// Deletes a VM template with the specified ID.
		/// </summary>
		/// <param name="id">The ID of the VM template to be deleted.</param>
		public void DeleteVmTemplate(int id)
		{
			using (var sqlConnection = new SqlConnection(ConnectionString))
			{
				sqlConnection.Open();

				using (var trans = sqlConnection.BeginTransaction())
				{
					// Values are deleted before the template row, so no value rows are left
					// pointing at a template that no longer exists.
					new SqlCommandBuilder().AddObject(new
						{
							TemplateId = id
						})
						.GetDeleteCommand("VmTemplateValues", "TemplateId")
						.ExecuteNonQuery(trans);

					new SqlCommandBuilder().AddObject(new { Id = id })
						.GetDeleteCommand("VmTemplates", "Id")
						.ExecuteNonQuery(trans);

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// Gets the service ID associated with the specified item ID.
		/// </summary>
		/// <param name="itemId">The item ID.</param>
		/// <returns>The service ID.</returns>
		public int GetServiceIdByItemId(int itemId)
		{
			// The cast throws if the item does not exist, because ExecuteScalar then returns null.
			return (int)new SqlCommandBuilder()
					.AddObject(new { itemId })
					.GetCommand("SELECT ServiceId FROM ServiceItems WHERE ItemId=@itemId")
					.ExecuteScalar(ConnectionString);
		}
	}
}
