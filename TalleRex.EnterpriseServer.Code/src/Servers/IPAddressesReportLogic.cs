/*
 * Builds Excel IP address reports and maintains the records of unallocated location IPs for
 * organizations. The server report lists pool IPs per server. The location report merges an
 * organization's location pool IPs with the external IPs that Windows agent devices report and
 * with stored unallocated IP comments, and can add geolocation columns. Rows are built through
 * exchange server controller helpers: SingleRow measures each row with a shared Graphics and font,
 * MergeColumnInfo combines the widths, and GenerateExcelReportGeneral produces the workbook. The
 * maintenance methods stamp unallocated comments with a live device's heartbeat, refresh
 * geolocation for device IPs before the other IPs, and delete comment records that no live device
 * reports. Many steps log through the task manager, call InterruptionPoint inside loops, and catch
 * exceptions, returning null, empty or partial results instead of throwing.
 */
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Servers
{
	/// <summary>
	/// Holds only readonly references to injected services, so each call works from its arguments
	/// and those services alone.
	/// </summary>
	public class IPAddressesReportLogic : IIPAddressesReportLogic
	{
		/// <summary>
		/// Placeholder written into geolocation cells whose source value is blank or absent; see
		/// FormatGeolocationStringValue.
		/// </summary>
		private const string NoInfoString = "Not Available";
		/// <summary>
		/// Deferred dependencies are reached through .Value at each use; only the task manager is
		/// injected directly.
		/// </summary>
		private readonly TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.ExchangeServer.IExchangeServerController> _exchangeServerController;
		private readonly TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.HostedSolution.IOrganizationController> _organizationController;
		private readonly TalleRex.Base.Defer.Defer<IServerController> _serverController;
		private readonly TalleRex.EnterpriseServer.Code.Tasks.ITaskManager _taskManager;
		private readonly TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> _userController;
		private readonly TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.IWindowsAgentController> _windowsAgentController;
		private readonly TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.Data.IDbContextFactory> _dbContextFactory;
		/// <summary>
		/// Only stores the injected services; no .Value is read here, so no deferred service is
		/// touched until a method needs it.
		/// </summary>
		public IPAddressesReportLogic(TalleRex.EnterpriseServer.Code.Tasks.ITaskManager taskManager, TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.HostedSolution.IOrganizationController> organizationController, TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.ExchangeServer.IExchangeServerController> exchangeServerController, TalleRex.Base.Defer.Defer<IServerController> serverController, TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> userController, TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.WindowsAgent.IWindowsAgentController> windowsAgentController, TalleRex.Base.Defer.Defer<TalleRex.EnterpriseServer.Code.Data.IDbContextFactory> dbContextFactory)
		{
			_taskManager = taskManager;
			_organizationController = organizationController;
			_exchangeServerController = exchangeServerController;
			_serverController = serverController;
			_userController = userController;
			_windowsAgentController = windowsAgentController;
			_dbContextFactory = dbContextFactory;
		}

		/// <summary>
		/// Exports one organization's location IPs with every location IP included, not just
		/// unallocated ones, and without customer columns. Returns null when the organization is
		/// not found or when any step throws; the error is logged instead.
		/// </summary>
		public byte[] GenerateLocationsIPAddressesReportExcel(int itemId)
		{
			try
			{
				TalleRex.Providers.Base.HostedSolution.Organization org = _organizationController.Value.GetOrganization(itemId);
				if (org == null)
				{
					return null;
				}

				// The flag is read once and passed to both the data gathering and the layout, so
				// the rows and the extra columns agree.
				bool geolocationApiEnabled = _serverController.Value.CheckIfIpGeolocationAPIEnabled();
				global::System.Collections.Generic.List<LocationsIPAddressesReportItem> reportData = GetLocationsIPAddressesReportItemsForOrganization(org, geolocationApiEnabled, true);

				return GenerateLocationsIPAddressesReportExcelGeneral(reportData, geolocationApiEnabled);
			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex, "Error on 'GetLocationsIPAddressesReportData'.");
				return null;
			}
		}

		/// <summary>
		/// Stamps each unallocated IP comment with the heartbeat of a live device that reports the
		/// same external IP; comments with no matching live device are left unchanged. On failure
		/// Succeeded is false and AssociatedExternalIPs keeps whatever was added before the error.
		/// </summary>
		public UnallocatedIPAddressesLastSeenResult UpdateLastSeenForUnallocatedIPAddresses(int orgId)
		{
			_taskManager.Write($"Start updating last seen for unallocated ip addresses. Org ID: '{orgId}'.");
			UnallocatedIPAddressesLastSeenResult result = new UnallocatedIPAddressesLastSeenResult();

			try
			{
				global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.UnallocatedIPAddressComment> unallocatedIps = _serverController.Value.GetUnallocatedIPAddressesComments(orgId);
				_taskManager.Write($"Unallocated IP Addresses Count: {unallocatedIps.Count}.");

				global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo> allDevices = new global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo>();
				// Asks for one page starting at offset 0 with page size int.MaxValue and no filter
				// text.
				TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo[] liveDevices = _windowsAgentController.Value.GetDevicesPaged(orgId, "", "", "", 0, int.MaxValue, false).Items;
				_taskManager.Write($"Devices Count: {liveDevices.Length}.");
				// Set before the loops run, so it reflects the fetched count even if a later step
				// throws.
				result.DeviceListEmpty = liveDevices.Length == 0;
				foreach (TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo device in liveDevices)
				{
					_taskManager.InterruptionPoint();
					// A device whose info cannot be read is logged and left out; the other devices
					// are still matched.
					try
					{
						TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper deviceHelper = new TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper(device.Info);
						string externalIP = deviceHelper.GetExternalIpAddress();

						allDevices.Add(new TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo()
						{
							ExternalIP = externalIP,
							DeviceName = device.Name,
							IsDeleted = device.Deleted,
							LastHeartbeat = device.LastHeartbeat
						});
					}
					catch (global::System.Exception ex)
					{
						_taskManager.WriteError(ex, $"Error on getting device ip. Device ID '{device.ID}'");
					}
				}

				// A live device counts as association by itself.
				foreach (TalleRex.EnterpriseServer.Base.Servers.UnallocatedIPAddressComment unallocatedIp in unallocatedIps)
				{
					_taskManager.InterruptionPoint();
					// Trimmed text is compared; a null or blank IP can never match a device and is
					// skipped.
					string externalIp = unallocatedIp.ExternalIP?.Trim();
					if (string.IsNullOrEmpty(externalIp))
					{
						continue;
					}

					// Ordinal comparison of trimmed text, and deleted devices never count. The
					// first match wins, so when several live devices share the IP, LastSeen gets
					// the heartbeat of whichever comes first in the device list, which need not be
					// the latest.
					TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo liveDevice = allDevices.FirstOrDefault(x => x.IsDeleted == false && !string.IsNullOrEmpty(x.ExternalIP) && x.ExternalIP.Trim() == externalIp);
					if (liveDevice != null)
					{
						result.AssociatedExternalIPs.Add(externalIp);
						// Written one comment at a time, so an exception partway leaves the
						// earlier comments already updated.
						_serverController.Value.UpdateUnallocatedIPAddressCommentLastSeen(orgId, unallocatedIp.ID, liveDevice.LastHeartbeat);
					}
				}

				_taskManager.Write($"Unallocated IP Addresses associated with a live device: {result.AssociatedExternalIPs.Count}.");

				// Reached only after both loops finish without an uncaught exception.
				result.Succeeded = true;
			}
			catch (global::System.Exception ex)
			{
				result.Succeeded = false;
				_taskManager.WriteError(ex, $"Error on updating last seen for unallocated ip addresses. Org ID: '{orgId}'.");
			}
			finally
			{
				_taskManager.Write($"End updating last seen for unallocated ip addresses. Org ID: '{orgId}'.");
			}

			return result;
		}

		#region System IPs Report

		/// <summary>
		/// Full server report: pool IPs plus every location IP.
		/// </summary>
		public byte[] GenerateIPAddressesReportExcel(int serverId)
		{
			return GenerateIPAddressesReportExcel(serverId, false);
		}

		/// <summary>
		/// Same layout as the full report, but location IPs are not added.
		/// </summary>
		public byte[] GenerateSystemIPAddressesReportExcel(int serverId)
		{
			return GenerateIPAddressesReportExcel(serverId, true);
		}

		/// <summary>
		/// The header row is measured first and its widths become the running column widths; each
		/// data row's widths are merged into them through MergeColumnInfo before the workbook is
		/// built. rowIndex starts at 1 for the header, so data rows are numbered from 2.
		/// </summary>
		private byte[] GenerateIPAddressesReportExcel(int serverId, bool systemIPAddressesOnly)
		{
			global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.IPAddressInfo> reportData = GetIPAddressesReportData(serverId, systemIPAddressesOnly);

			global::System.Drawing.Graphics g = _exchangeServerController.Value.GetSimpleGraphics((global::System.Drawing.GraphicsUnit)2);
			global::System.Drawing.Font font = _exchangeServerController.Value.GetSimpleFont();

			DocumentFormat.OpenXml.Spreadsheet.Row headerRow = null;
			global::System.Collections.Generic.List<double> columnsWidth = new();
			uint rowIndex = 1;

			headerRow = _exchangeServerController.Value.SingleRow(g, font, out columnsWidth, rowIndex++, new string[]
			{
				"Pool Name",
				"IP Address",
				"NAT Address",
				"Default Gateway",
				"Subnet Mask",
				"Server Name",
				"Username",
				"Space Name",
				"Item Name",
				"Location Name",
				"Comments"
			});

			global::System.Collections.Generic.List<DocumentFormat.OpenXml.Spreadsheet.Row> rows = new();
			foreach (var item in reportData)
			{
				// Column mapping: IP Address shows ExternalIP, NAT Address shows InternalIP and
				// Space Name shows PackageName; null fields become empty cells.
				DocumentFormat.OpenXml.Spreadsheet.Row row = _exchangeServerController.Value.SingleRow(g, font, out global::System.Collections.Generic.List<double> columnsInfo, rowIndex++,
				[
					GetPoolFormattted(item.PoolId),
					item.ExternalIP ?? string.Empty,
					item.InternalIP ?? string.Empty,
					item.DefaultGateway ?? string.Empty,
					item.SubnetMask ?? string.Empty,
					item.ServerName ?? string.Empty,
					item.Username ?? string.Empty,
					item.PackageName ?? string.Empty,
					item.ItemName ?? string.Empty,
					item.LocationName ?? string.Empty,
					item.Comments ?? string.Empty
				]);
				_exchangeServerController.Value.MergeColumnInfo(columnsWidth, columnsInfo);
				rows.Add(row);
			}

			return _exchangeServerController.Value.GenerateExcelReportGeneral("IP Addresses", headerRow, rows.ToArray(), columnsWidth);
		}

		/// <summary>
		/// Returns the rows sorted by pool and then by IP. If a call or the sort throws, the error
		/// is logged and the list is returned as built so far: empty if the first fetch failed, and
		/// unsorted if only the sort failed, because the AddRange has already run.
		/// </summary>
		private global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.IPAddressInfo> GetIPAddressesReportData(int serverId, bool systemIPAddressesOnly)
		{
			global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.IPAddressInfo> systemIPs = new();
			try
			{
				// IP Addresses For All Pools Except LocationIPs
				systemIPs = _serverController.Value.GetIPAddressesPaged(TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.None, serverId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items.Where(x => x.PoolId != 5 && x.PoolId != 6).ToList();
				if (!systemIPAddressesOnly)
				{
					// Add All Locations IP Addresses
					TalleRex.EnterpriseServer.Base.Servers.IPAddressesPaged locationsIps = _serverController.Value.GetAllLocationsIPAddressesFormattedToGeneral(0, 0, TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.LocationIPAddresses, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, 0);
					systemIPs.AddRange(locationsIps.Items.ToList());
				}

				return systemIPs.OrderBy(o => o.PoolId).ThenBy(o => global::System.Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP)).ToList();
			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex, $"Error on 'GetIPAddressesReportData'. Server Id: '{serverId}'. SystemIPAddressesOnly:'{systemIPAddressesOnly}'.");
			}

			return systemIPs;
		}

		/// <summary>
		/// Enum.TryParse on a numeric string succeeds even for a value that has no named member, so
		/// poolId 99 yields an undefined pool that reaches the default branch. The None fallback
		/// also reaches the default branch, so both cases show as Unknown.
		/// </summary>
		private string GetPoolFormattted(int poolId)
		{
			if (!global::System.Enum.TryParse(poolId.ToString(), out TalleRex.EnterpriseServer.Base.Servers.IPAddressPool pool))
			{
				pool = TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.None;
			}

			switch (pool)
			{
				case TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.General:
					return "General";
				case TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.WebSites:
					return "Web Sites";
				case TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.VpsExternalNetwork:
					return "VPS External Network";
				case TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.VpsManagementNetwork:
					return "VPS Management Network";
				case TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.PhoneNumbers:
					return "Phone Numbers";
				case TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.LocationIPAddresses:
					return "Customer Location IP Addresses";
				default:
					return "Unknown";
			}
		}

		#endregion

		#region Locations IP Addresses Report

		/// <summary>
		/// Reads the geolocation flag and delegates to the three-argument overload.
		/// </summary>
		public global::System.Collections.Generic.List<LocationsIPAddressesReportItem> GetLocationsIPAddressesSchedulerTaskReportData(int organizationId, bool includeAllIPAddresses)
		{
			bool geolocationApiEnabled = _serverController.Value.CheckIfIpGeolocationAPIEnabled();

			return GetLocationsIPAddressesSchedulerTaskReportData(organizationId, geolocationApiEnabled, includeAllIPAddresses);
		}

		/// <summary>
		/// The scheduler export always adds the Customer Name and Organization Name columns. The
		/// geolocation flag is read again here, separately from the read used while reportData was
		/// gathered.
		/// </summary>
		public byte[] GenerateLocationsIPAddressesShedulerTaskReportExcel(global::System.Collections.Generic.List<LocationsIPAddressesReportItem> reportData)
		{
			bool geolocationApiEnabled = _serverController.Value.CheckIfIpGeolocationAPIEnabled();
			return GenerateLocationsIPAddressesReportExcelGeneral(reportData, geolocationApiEnabled, true);
		}

		/// <summary>
		/// A non-zero organizationId reports only that organization, with an empty customer name.
		/// Zero walks every user that GetUsers returns and each of their organizations, and tags
		/// the rows with the user's name.
		/// </summary>
		public global::System.Collections.Generic.List<LocationsIPAddressesReportItem> GetLocationsIPAddressesSchedulerTaskReportData(int organizationId, bool geolocationApiEnabled, bool includeAllIPAddresses)
		{
			var reportData = new global::System.Collections.Generic.List<LocationsIPAddressesReportItem>();

			if (organizationId != 0)
			{
				TalleRex.Providers.Base.HostedSolution.Organization org = _organizationController.Value.GetOrganizationById(organizationId.ToString());
				return GetLocationsIPAddressesReportItemsForOrganization(org, geolocationApiEnabled, includeAllIPAddresses);
			}

			global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Users.UserInfo> customers = _userController.Value.GetUsers(1, true, false, false);
			_taskManager.Write($"Customers Count: {customers.Count}");

			foreach (TalleRex.EnterpriseServer.Base.Users.UserInfo customer in customers)
			{
				_taskManager.Write("Start for Customer: '" + customer.UserName + "'");
				// A failure for one customer is logged and the loop moves on; rows already added
				// from that customer's earlier organizations stay in the result.
				try
				{
					TalleRex.Providers.Base.HostedSolution.Organization[] orgs = _organizationController.Value.GetAllOrganizationsByUserId(customer.UserId);
					_taskManager.Write($"Organizations Count: {orgs.Count()}.");
					foreach (TalleRex.Providers.Base.HostedSolution.Organization org in orgs)
					{
						_taskManager.InterruptionPoint();
						global::System.Collections.Generic.List<LocationsIPAddressesReportItem> orgData = GetLocationsIPAddressesReportItemsForOrganization(org, geolocationApiEnabled, includeAllIPAddresses, customer.UserName);
						reportData.AddRange(orgData);
					}
				}
				catch (global::System.Exception ex)
				{
					_taskManager.WriteError(ex);
				}
				_taskManager.Write("End for Customer:'" + customer.UserName + "'");
			}

			return reportData;
		}

		/// <summary>
		/// Builds one entry per distinct device external IP and attaches any unallocated IP comment
		/// for it. When includeNotAssociatedDeviceIps is true it also appends comment-only entries
		/// for IPs that no device reports. Devices whose info fails to read are logged and left
		/// out.
		/// </summary>
		public global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo> GetDevicesReportItemInfo(int orgId, bool includeNotAssociatedDeviceIps = true)
		{
			global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo> result = new global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo>();

			foreach (TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo device in _windowsAgentController.Value.GetDevicesPaged(orgId, "", "", "", 0, int.MaxValue, false).Items)
			{
				try
				{
					TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper deviceHelper = new TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper(device.Info);
					string externalIP = deviceHelper.GetExternalIpAddress();
					string internalIP = deviceHelper.GetInternalIpAddress();

					result.Add(new TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo()
					{
						ExternalIP = externalIP,
						InternalIP = internalIP,
						DeviceName = device.Name,
						IsDeleted = device.Deleted,
						LastHeartbeat = device.LastHeartbeat
					});
				}
				catch (global::System.Exception ex)
				{
					_taskManager.WriteError(ex, $"Error on getting device ip. Device ID '{device.ID}'");
				}
			}

			// Grouping uses the raw ExternalIP text, untrimmed and case-sensitive, and devices
			// with a null IP form one group. Min over bools is false if any device in the group is
			// not deleted, so IsDeleted is true only when every device is. Example: live device A
			// and deleted device B on one IP give IsDeleted false, NumberOfDevices 2,
			// AssociatedDevices [A, B] and the later heartbeat. AssociatedDevices reads the
			// ungrouped list, because ToList runs before the reassignment.
			result = result.GroupBy(x => x.ExternalIP).Select(k => new TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo()
			{
				ExternalIP = k.Key,
				LastHeartbeat = k.Max(x => x.LastHeartbeat),
				IsDeleted = k.Min(x => x.IsDeleted),
				NumberOfDevices = k.Count(),
				AssociatedDevices = result.Where(t => t.ExternalIP == k.Key).Select(x => x.DeviceName).ToList()
			}).ToList();

			global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.UnallocatedIPAddressComment> unallocatedIps = _serverController.Value.GetUnallocatedIPAddressesComments(orgId);

			foreach (var dev in result)
			{
				// Both sides are trimmed and the first comment with the same IP is used; entries
				// without a comment get CommentId 0 and an empty comment.
				TalleRex.EnterpriseServer.Base.Servers.UnallocatedIPAddressComment unIp = unallocatedIps.FirstOrDefault(x => dev.ExternalIP?.Trim() == x.ExternalIP?.Trim());

				if (unIp != null)
				{
					dev.CommentId = unIp.ID;
					dev.Comments = string.IsNullOrWhiteSpace(unIp.Comments) ? string.Empty : unIp.Comments;
				}
				else
				{
					dev.CommentId = 0;
					dev.Comments = string.Empty;
				}
			}

			// Comment-only entries use LastSeen as their heartbeat, with NumberOfDevices 0 and
			// IsDeleted false.
			if (includeNotAssociatedDeviceIps)
			{
				foreach (var unIp in unallocatedIps)
				{
					TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo dev = result.FirstOrDefault(x => unIp.ExternalIP?.Trim() == x.ExternalIP?.Trim());
					if (dev == null)
					{
						TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo info = new TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo()
						{
							ExternalIP = unIp.ExternalIP,
							LastHeartbeat = unIp.LastSeen,
							IsDeleted = false,
							NumberOfDevices = 0,
							AssociatedDevices = new global::System.Collections.Generic.List<string>(),
							CommentId = unIp.ID,
							Comments = string.IsNullOrWhiteSpace(unIp.Comments) ? string.Empty : unIp.Comments,
							DeviceName = string.Empty,
							InternalIP = string.Empty
						};
						result.Add(info);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Merges location pool IPs with device entries into report rows. Each location IP becomes
		/// a row, marked unallocated when its LocationId is 0. Each non-deleted device entry whose
		/// IP is not among the location IPs becomes an extra unallocated row. On an exception the
		/// rows added so far are returned without the unallocated-only filter.
		/// </summary>
		public global::System.Collections.Generic.List<LocationsIPAddressesReportItem> GetLocationsIPAddressesReportItemsForOrganization(TalleRex.Providers.Base.HostedSolution.Organization org, bool geolocationApiEnabled, bool includeAllIPAddresses = false, string customerUsename = "")
		{
			_taskManager.Write($"Start for Organization ID: '{org.Id}'. Organization Name: '{org.Name}'");
			var reportData = new global::System.Collections.Generic.List<LocationsIPAddressesReportItem>();

			try
			{
				global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Virtualization.PackageIPAddress> ips = _serverController.Value.GetAllLocationsIPAddresses(org.PackageId, org.Id, TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.LocationIPAddresses, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, 0, geolocationApiEnabled).Items.ToList();
				global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo> devices = GetDevicesReportItemInfo(org.Id);

				foreach (TalleRex.EnterpriseServer.Base.Virtualization.PackageIPAddress ip in ips)
				{
					_taskManager.InterruptionPoint();
					// Trimmed match. An entry whose devices are all deleted still supplies the
					// heartbeat and device list, but leaves IsDeviceIP false.
					TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo deviceIp = devices.FirstOrDefault(a => a.ExternalIP?.Trim() == ip.ExternalIP?.Trim());
					// The display name is requested from the organization controller once per row,
					// not once per organization.
					LocationsIPAddressesReportItem reportItem = new LocationsIPAddressesReportItem()
					{
						CustomerName = customerUsename,
						OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id),
						LocationId = ip.LocationId,
						LocationName = ip.LocationName,
						ExternalIP = ip.ExternalIP,
						InternalIP = ip.InternalIP,
						DefaultGateway = ip.DefaultGateway,
						SubnetMask = ip.SubnetMask,
						Comments = ip.Comments,
						IsUnallocated = ip.LocationId == 0,
						IsDeviceIP = deviceIp != null && deviceIp.IsDeleted == false,
						LastHeartbeat = deviceIp?.LastHeartbeat,
						NumberOfDevices = deviceIp != null ? deviceIp.NumberOfDevices : 0,
						AssociatedDevices = deviceIp != null ? deviceIp.AssociatedDevices : new global::System.Collections.Generic.List<string>()
					};

					if (geolocationApiEnabled)
					{
						// Location IPs carry their own GeolocationData, while device-only rows
						// below look theirs up in the database by IP.
						PopulateGeolocationDataForReportItem(reportItem, ip.GeolocationData);
					}

					reportData.Add(reportItem);
				}

				// Device entries include the comment-only entries added by
				// GetDevicesReportItemInfo, which have IsDeleted false, so those IPs also appear
				// here with IsDeviceIP true and NumberOfDevices 0.
				foreach (TalleRex.EnterpriseServer.Base.Servers.LocationsIPAddressesDeviceInfo ip in devices.Where(x => x.IsDeleted == false).ToList())
				{
					_taskManager.InterruptionPoint();
					if (!ips.Any(a => a.ExternalIP?.Trim() == ip.ExternalIP?.Trim()))
					{
						LocationsIPAddressesReportItem reportItem = new LocationsIPAddressesReportItem()
						{
							CustomerName = customerUsename,
							OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id),
							LocationId = 0,
							LocationName = string.Empty,
							ExternalIP = ip.ExternalIP,
							InternalIP = string.Empty,
							DefaultGateway = string.Empty,
							SubnetMask = string.Empty,
							Comments = ip.Comments,
							IsUnallocated = true,
							IsDeviceIP = true,
							LastHeartbeat = ip.LastHeartbeat,
							NumberOfDevices = ip.NumberOfDevices,
							AssociatedDevices = ip.AssociatedDevices
						};

						if (geolocationApiEnabled)
						{
							TalleRex.EnterpriseServer.Base.Servers.IpGeolocationDataDbModel geolocationData = _serverController.Value.GetIpGeolocationDataFromDb(ip.ExternalIP);
							PopulateGeolocationDataForReportItem(reportItem, geolocationData);
						}

						reportData.Add(reportItem);
					}
				}

				if (!includeAllIPAddresses)
				{
					// Rows with IsUnallocated remain whether they came from location IPs with
					// LocationId 0 or from devices.
					reportData = reportData.Where(x => x.IsUnallocated).ToList();
				}
			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			finally
			{
				_taskManager.Write($"End for Organization ID: '{org.Id}'. Organization Name: '{org.Name}'");
			}

			return reportData;
		}

		/// <summary>
		/// A null model leaves every geolocation field unset, and the Excel writer turns those
		/// nulls into empty cells rather than the placeholder.
		/// </summary>
		private void PopulateGeolocationDataForReportItem(LocationsIPAddressesReportItem reportItem, TalleRex.EnterpriseServer.Base.Servers.IpGeolocationDataDbModel geolocationData)
		{
			if (geolocationData == null)
			{
				return;
			}

			reportItem.LocationFullText = geolocationData.LocationFullText;
			// Country depends on the LocationExists flag rather than a blank check, so an empty
			// country with LocationExists true is copied as it is.
			reportItem.LocationCountry = geolocationData.LocationExists ? geolocationData.LocationCountry : NoInfoString;
			reportItem.LocationRegion = FormatGeolocationStringValue(geolocationData.LocationRegion);
			reportItem.LocationCity = FormatGeolocationStringValue(geolocationData.LocationCity);
			// Coordinates are converted with ToString() and so follow the current culture's number
			// format.
			reportItem.LocationLatitude = geolocationData.LocationLatitude.HasValue ? geolocationData.LocationLatitude.Value.ToString() : NoInfoString;
			reportItem.LocationLongitude = geolocationData.LocationLongitude.HasValue ? geolocationData.LocationLongitude.Value.ToString() : NoInfoString;
			reportItem.LocationPostalCode = FormatGeolocationStringValue(geolocationData.LocationPostalCode);
			reportItem.LocationTimezone = FormatGeolocationStringValue(geolocationData.LocationTimezone);
			reportItem.LocationGeonameId = FormatGeolocationStringValue(geolocationData.LocationGeonameId);
			// Blank domains get their own text instead of NoInfoString.
			reportItem.Domains = !string.IsNullOrWhiteSpace(geolocationData.Domains) ? geolocationData.Domains : "No Domains";
			reportItem.AsAsn = FormatGeolocationStringValue(geolocationData.AsAsn);
			reportItem.AsName = FormatGeolocationStringValue(geolocationData.AsName);
			reportItem.AsRoute = FormatGeolocationStringValue(geolocationData.AsRoute);
			reportItem.AsDomain = FormatGeolocationStringValue(geolocationData.AsDomain);
			reportItem.AsType = FormatGeolocationStringValue(geolocationData.AsType);
			reportItem.Isp = FormatGeolocationStringValue(geolocationData.Isp);
			reportItem.ConnectionType = FormatGeolocationStringValue(geolocationData.ConnectionType);
		}

		private string FormatGeolocationStringValue(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return NoInfoString;
			}

			return value;
		}

		/// <summary>
		/// Sorts the rows, builds a header whose columns depend on the two flags, and writes one
		/// row per item, with a titled section break before the first unallocated item. Cells are
		/// built in the header's order: customer columns are inserted at index 0 and geolocation
		/// columns are appended, so the indices line up.
		/// </summary>
		private byte[] GenerateLocationsIPAddressesReportExcelGeneral(global::System.Collections.Generic.List<LocationsIPAddressesReportItem> reportData, bool geolocationApiEnabled, bool includeCustomerColumns = false)
		{
			bool addedEmptyRow = false;

			// False sorts before true, so allocated rows come first and unallocated rows form one
			// trailing block, which the section break below relies on. The IP key follows the same
			// Version.Parse rule as the server report, and an IP it cannot parse throws out of
			// this method.
			reportData = reportData
				.OrderBy(x => x.IsUnallocated)
				.ThenBy(x => x.CustomerName)
				.ThenBy(x => x.OrganizationName)
				.ThenBy(o => o.LocationName)
				.ThenBy(o => global::System.Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP))
				.ToList();

			global::System.Drawing.Graphics g = _exchangeServerController.Value.GetSimpleGraphics((global::System.Drawing.GraphicsUnit)2);
			global::System.Drawing.Font font = _exchangeServerController.Value.GetSimpleFont();

			global::System.Collections.Generic.List<string> headerCellsValues = new global::System.Collections.Generic.List<string>()
			{
				"Location Name",
				"IP Address",
				"Comments",
				"NAT Address",
				"Default Gateway",
				"Subnet Mask",
				"Allocated/Not Allocated",
				"Last Seen",
				"IP Address Type",
				"Number of Devices",
				"Associated Devices"
			};

			if (includeCustomerColumns)
			{
				headerCellsValues.InsertRange(0, new global::System.Collections.Generic.List<string>()
				{
					"Customer Name",
					"Organization Name"
				});
			}

			if (geolocationApiEnabled)
			{
				headerCellsValues.AddRange(new global::System.Collections.Generic.List<string>()
				{
					"Location - Country",
					"Location - Region",
					"Location - City",
					"Location - Latitude",
					"Location - Longitude",
					"Location - Postal Code",
					"Time Zone Offset by UTC",
					"Domains Associated with the IP",
					"Autonomous System - ASN",
					"Autonomous System - Name",
					"Autonomous System - Route",
					"Autonomous System - Domain",
					"Autonomous System - Type",
					"Internet Service Provider",
					"Connection Type"
				});
			}

			uint rowIndex = 1;
			DocumentFormat.OpenXml.Spreadsheet.Row headerRow = _exchangeServerController.Value.SingleRow(g, font, out global::System.Collections.Generic.List<double> headerColumnsWidth, rowIndex++, headerCellsValues.ToArray());

			global::System.Collections.Generic.List<DocumentFormat.OpenXml.Spreadsheet.Row> rows = new global::System.Collections.Generic.List<DocumentFormat.OpenXml.Spreadsheet.Row>();
			foreach (var item in reportData)
			{
				global::System.Collections.Generic.List<string> cells = new global::System.Collections.Generic.List<string>()
				{
					item.LocationName ?? string.Empty,
					item.ExternalIP ?? string.Empty,
					item.Comments ?? string.Empty,
					item.InternalIP ?? string.Empty,
					item.DefaultGateway ?? string.Empty,
					item.SubnetMask ?? string.Empty,
					item.IsUnallocated ? "Not Allocated" : "Allocated"
				};
				// "G" is the current culture's general date and long time pattern; a missing
				// heartbeat leaves the cell empty.
				cells.Add(item.LastHeartbeat.HasValue ? item.LastHeartbeat.Value.ToString("G") : string.Empty);
				cells.Add(item.IsDeviceIP ? "Device IP Address" : "Custom IP Address");
				cells.Add(item.NumberOfDevices.ToString());
				cells.Add(string.Join(", ", item.AssociatedDevices));

				if (includeCustomerColumns)
				{
					cells.InsertRange(0, new global::System.Collections.Generic.List<string>()
					{
						item.CustomerName ?? string.Empty,
						item.OrganizationName ?? string.Empty
					});
				}

				if (geolocationApiEnabled)
				{
					cells.AddRange(new global::System.Collections.Generic.List<string>()
					{
						item.LocationCountry ?? string.Empty,
						item.LocationRegion ?? string.Empty,
						item.LocationCity ?? string.Empty,
						item.LocationLatitude ?? string.Empty,
						item.LocationLongitude ?? string.Empty,
						item.LocationPostalCode ?? string.Empty,
						item.LocationTimezone ?? string.Empty,
						item.Domains ?? string.Empty,
						item.AsAsn ?? string.Empty,
						item.AsName ?? string.Empty,
						item.AsRoute ?? string.Empty,
						item.AsDomain ?? string.Empty,
						item.AsType ?? string.Empty,
						item.Isp ?? string.Empty,
						item.ConnectionType ?? string.Empty
					});
				}

				// Runs once, at the first unallocated item. Two blank rows separate the block only
				// when allocated rows precede it, and then a title row is added.
				// GenerateUsersListTotalRow takes rowIndex by ref, so it advances the numbering
				// itself.
				if (!addedEmptyRow && item.IsUnallocated)
				{
					addedEmptyRow = true;
					if (rows.Count > 0)
					{
						rows.Add(_exchangeServerController.Value.SingleRow(g, font, out global::System.Collections.Generic.List<double> emptyColumnWidth, rowIndex++, ""));
						rows.Add(_exchangeServerController.Value.SingleRow(g, font, out emptyColumnWidth, rowIndex++, ""));
					}

					rows.Add(_exchangeServerController.Value.GenerateUsersListTotalRow(ref rowIndex, g, font, "Unallocated IP Addresses"));
				}

				DocumentFormat.OpenXml.Spreadsheet.Row row = _exchangeServerController.Value.SingleRow(g, font, out global::System.Collections.Generic.List<double> columnsWidth, rowIndex++, cells.ToArray());

				if (geolocationApiEnabled)
				{
					// Index = base columns before the geolocation block (11, or 13 with the
					// customer columns) plus 7 entries into that block. That position is the
					// Domains Associated with the IP column, and for it the header's measured
					// width is merged instead of this cell's.
					int geocodingLocationCountryIndex = includeCustomerColumns ? 20 : 18;
					columnsWidth[geocodingLocationCountryIndex] = headerColumnsWidth[geocodingLocationCountryIndex]; //  Keep text in the column
				}

				_exchangeServerController.Value.MergeColumnInfo(headerColumnsWidth, columnsWidth);
				rows.Add(row);
			}

			return _exchangeServerController.Value.GenerateExcelReportGeneral("Locations IP Addresses", headerRow, rows.ToArray(), headerColumnsWidth);
		}

		// Refresh

		public void RefreshAllIpsGeolocationData(int orgId, int numberOfDaysBetweenIpGeolocationDataRefresh)
		{
			// Refreshes device IPs first and passes their list on, so the second pass skips them.
			// A missing organization returns early, and the finally block still logs the end.
			_taskManager.Write($"Start refreshing geolocation data. Org ID: '{orgId}'.");
			try
			{
				TalleRex.Providers.Base.HostedSolution.Organization org = _organizationController.Value.GetOrganization(orgId);
				if (org == null)
				{
					return;
				}
				global::System.Collections.Generic.List<string> refreshedIPsList = RefreshDevicesGeolocationData(orgId, numberOfDaysBetweenIpGeolocationDataRefresh);
				RefreshOtherIpsGeolocationData(org, numberOfDaysBetweenIpGeolocationDataRefresh, refreshedIPsList);
			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex, $"Error on refreshing geolocation. Org ID: '{orgId}'.");
			}
			finally
			{
				_taskManager.Write($"End refreshing geolocation data. Org ID: '{orgId}'.");
			}
		}

		/// <summary>
		/// Returns each distinct external IP (trimmed comparison) for which GetIpGeolocation
		/// returned a record with a positive Id. Deleted devices are not filtered out. A device's
		/// stored geolocation id is changed only when it differs from the returned one; an absent
		/// record or an Id of 0 is stored as null.
		/// </summary>
		private global::System.Collections.Generic.List<string> RefreshDevicesGeolocationData(int orgId, int numberOfDaysBetweenIpGeolocationDataRefresh)
		{
			global::System.Collections.Generic.List<string> refreshedIPsList = new global::System.Collections.Generic.List<string>();

			try
			{
				TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo[] devices = _windowsAgentController.Value.GetDevicesPaged(orgId, "", "", "", 0, int.MaxValue, false).Items;
				_taskManager.Write($"Devices Count: {devices.Length}.");

				foreach (TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo device in devices)
				{
					_taskManager.InterruptionPoint();
					try
					{
						// If the device geolocation settings are disabled, remove id
						if (_windowsAgentController.Value.GetWinAgentSettingsByDevice(device)[TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsKey.GeolocationEnabled].BoolValue == true)
						{
							TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper deviceHelper = new TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper(device.Info);
							string externalIP = deviceHelper.GetExternalIpAddress();

							if (!string.IsNullOrWhiteSpace(externalIP))
							{
								_taskManager.Write($"Check and refreshing IP: '{externalIP}'. Device Id: '{device.ID}'.");
								TalleRex.EnterpriseServer.Base.Servers.IpGeolocationDataDbModel ipGeolocationData = _serverController.Value.GetIpGeolocation(externalIP, true, numberOfDaysBetweenIpGeolocationDataRefresh, orgId);

								// update geolocation data for device
								if (device.IpGeolocationDataId != ipGeolocationData?.Id)
								{
									_windowsAgentController.Value.UpdateDeviceIpGeolocationDataId(device.ID, ipGeolocationData?.Id > 0 ? ipGeolocationData.Id : null);
								}

								// The lifted comparison is false when the result is null, so such
								// an IP is not listed as refreshed and the second pass may query
								// it again.
								if (ipGeolocationData?.Id > 0 && !refreshedIPsList.Any(x => x?.Trim() == externalIP?.Trim()))
								{
									refreshedIPsList.Add(externalIP);
								}
							}
						}
						else if (device.IpGeolocationDataId != null)
						{
							_windowsAgentController.Value.UpdateDeviceIpGeolocationDataId(device.ID, null);
						}
					}
					catch (global::System.Exception ex)
					{
						_taskManager.WriteError(ex, $"Error on check and refreshing device ip. Device Id: '{device.ID}'.");
					}
				}
			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex, "Error on refreshing devices geolocation data.");
			}

			return refreshedIPsList;
		}

		/// <summary>
		/// Collects the organization's location pool IPs and unallocated comment IPs that are
		/// non-blank and absent from refreshedIPsList, then refreshes each one. Each source and
		/// each IP has its own try block, so one failure does not stop the rest.
		/// </summary>
		private void RefreshOtherIpsGeolocationData(TalleRex.Providers.Base.HostedSolution.Organization org, int numberOfDaysBetweenIpGeolocationDataRefresh, global::System.Collections.Generic.List<string> refreshedIPsList = null)
		{
			try
			{
				global::System.Collections.Generic.List<string> uniqueIps = new global::System.Collections.Generic.List<string>();

				// Other IPs
				try
				{
					global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Virtualization.PackageIPAddress> ips = _serverController.Value.GetAllLocationsIPAddresses(org.PackageId, org.Id, TalleRex.EnterpriseServer.Base.Servers.IPAddressPool.LocationIPAddresses, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, 0, false).Items.ToList();
					// Distinct runs on the PackageIPAddress objects before Select, so it compares
					// objects by their own equality, not by IP text.
					uniqueIps.AddRange(ips.Where(x => !string.IsNullOrWhiteSpace(x.ExternalIP) && (refreshedIPsList == null || !refreshedIPsList.Any(s => s?.Trim() == x.ExternalIP?.Trim()))).Distinct().Select(x => x.ExternalIP).ToList());
				}
				catch (global::System.Exception ex)
				{
					_taskManager.WriteError(ex, $"Error on get all locations ip addresses. OrgId:'{org.Id}'.");
				}

				try
				{
					global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Servers.UnallocatedIPAddressComment> unIps = _serverController.Value.GetUnallocatedIPAddressesComments(org.Id);
					// The uniqueIps check runs during ToList, before AddRange, so it skips comment
					// IPs already gathered from location IPs but does not compare comment IPs with
					// each other.
					uniqueIps.AddRange(unIps.Where(x => !string.IsNullOrWhiteSpace(x.ExternalIP) && !uniqueIps.Any(s => s?.Trim() == x.ExternalIP?.Trim()) && (refreshedIPsList == null || !refreshedIPsList.Any(s => s?.Trim() == x.ExternalIP?.Trim()))).Distinct().Select(x => x.ExternalIP).ToList());
				}
				catch (global::System.Exception ex)
				{
					_taskManager.WriteError(ex, $"Error on get unallocated ip addresses comments. OrgId:'{org.Id}'.");
				}

				foreach (string ip in uniqueIps)
				{
					_taskManager.Write("Check and refreshing IP: '" + ip + "'.");
					try
					{
						_serverController.Value.GetIpGeolocation(ip, true, numberOfDaysBetweenIpGeolocationDataRefresh, org.Id);
					}
					catch (global::System.Exception ex)
					{
						_taskManager.WriteError(ex, "Error on check and refreshing geolocation data. IP '" + ip + "'.");
					}
				}

			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex, "Error on refreshing other ips geolocation data.");
			}
		}

		/// <summary>
		/// Deletes unallocated IP comment records of the organization that no live device reports,
		/// keeping recent ones when daysToKeepUnallocatedIPs is positive. A passed set is used as
		/// it is, so an empty set treats every record as orphaned. All deletions are saved in one
		/// SaveChanges call after each one is logged.
		/// </summary>
		public void CleanupUnallocatedIps(int orgId, int daysToKeepUnallocatedIPs, global::System.Collections.Generic.ISet<string> associatedExternalIPs = null)
		{
			_taskManager.Write($"Start cleanup unallocated IPs. Org ID: '{orgId}'. Days to keep: '{daysToKeepUnallocatedIPs}'.");

			try
			{
				// Use the liveness set the refresh already computed.
				// Standalone runs fall back to recomputing it here.
				global::System.Collections.Generic.ISet<string> associatedExternalIPsSet = associatedExternalIPs ?? GetLiveDeviceExternalIPs(orgId);
				// Only the recomputed path can yield null; a passed set, even an empty one, goes
				// on to the cleanup.
				if (associatedExternalIPsSet == null)
				{
					_taskManager.Write($"No devices returned for Org ID '{orgId}' - skipping cleanup, every IP would look orphaned.");
					return;
				}

				using TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext ctx = _dbContextFactory.Value.Create();

				global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Code.Data.Entity.Entities.UnallocatedIPAddressCommentEntity> unallocatedIps = ctx.UnallocatedIPAddressComment
					.Where(x => x.ItemID == orgId)
					.ToList();

				_taskManager.Write($"Unallocated IP Addresses Count: {unallocatedIps.Count}.");
				global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Code.Data.Entity.Entities.UnallocatedIPAddressCommentEntity> ipsToDelete = new global::System.Collections.Generic.List<TalleRex.EnterpriseServer.Code.Data.Entity.Entities.UnallocatedIPAddressCommentEntity>();

				int preservedCount = 0;
				foreach (TalleRex.EnterpriseServer.Code.Data.Entity.Entities.UnallocatedIPAddressCommentEntity unIp in unallocatedIps)
				{
					_taskManager.InterruptionPoint();

					string externalIp = unIp.ExternalIP?.Trim();
					// Contains uses the set's own comparer: the recomputed set ignores case, while
					// a passed set may not.
					if (!string.IsNullOrEmpty(externalIp) && associatedExternalIPsSet.Contains(externalIp))
					{
						preservedCount++;
						continue;
					}

					// No device still reports this IP. days=0 deletes every orphaned IP.
					// Positive values keep an age-based grace window.
					if (daysToKeepUnallocatedIPs == 0)
					{
						ipsToDelete.Add(unIp);
						continue;
					}

					// LastSeen takes precedence, and CreatedDate counts only when it is not the
					// default DateTime.
					global::System.DateTime? lastSeenOrCreated = unIp.LastSeen ?? (unIp.CreatedDate != default ? (global::System.DateTime?)unIp.CreatedDate : null);
					if (!lastSeenOrCreated.HasValue)
					{
						_taskManager.Write($"Warning: Unallocated IP '{unIp.ExternalIP}' (ID: {unIp.ID}) has no valid timestamp. Skipping deletion.");
						continue;
					}

					// Example: with 30 days to keep, a record last seen 31 days ago is older than
					// the threshold and is deleted, while one seen 29 days ago is kept. A negative
					// value moves the threshold into the future, so every record with a timestamp
					// is deleted.
					global::System.DateTime thresholdDate = global::System.DateTime.Now.AddDays(-daysToKeepUnallocatedIPs);
					if (lastSeenOrCreated.Value < thresholdDate)
					{
						ipsToDelete.Add(unIp);
					}
				}

				_taskManager.Write($"Skipped (still associated with a live device): {preservedCount}.");

				if (ipsToDelete.Count > 0)
				{
					_taskManager.Write($"Deleting {ipsToDelete.Count} unallocated IP record(s).");

					foreach (TalleRex.EnterpriseServer.Code.Data.Entity.Entities.UnallocatedIPAddressCommentEntity entity in ipsToDelete)
					{
						// Comments are flattened to one line and truncated to 200 chars for the log.
						string truncatedComments = (entity.Comments ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();
						if (truncatedComments.Length > 200)
						{
							truncatedComments = truncatedComments.Substring(0, 200);
						}

						_taskManager.Write($"Deleting unallocated IP '{entity.ExternalIP}' (ID: {entity.ID}). Last seen: '{entity.LastSeen?.ToString("s") ?? "never"}'. Created: '{entity.CreatedDate:s}'. Comments: '{truncatedComments}'.");
					}

					// Removal and save run once, after the loop has logged every record, so the
					// log lists each record before the database changes.
					ctx.UnallocatedIPAddressComment.RemoveRange(ipsToDelete);
					ctx.SaveChanges();
				}
				else
				{
					_taskManager.Write("No unallocated IP records to delete.");
				}
			}
			catch (global::System.Exception ex)
			{
				_taskManager.WriteError(ex, $"Error on cleanup unallocated IPs. Org ID: '{orgId}'.");
			}
			finally
			{
				_taskManager.Write($"End cleanup unallocated IPs. Org ID: '{orgId}'.");
			}
		}

		// Returns null only when the org has no devices at all (so the caller can distinguish "nothing to
		// evaluate" from "everything is orphaned"). Otherwise returns the set of external IPs that
		// non-deleted devices report.
		private global::System.Collections.Generic.ISet<string> GetLiveDeviceExternalIPs(int orgId)
		{
			TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo[] devices = _windowsAgentController.Value.GetDevicesPaged(orgId, "", "", "", 0, int.MaxValue, false).Items;
			if (devices.Length == 0)
			{
				return null;
			}

			// Case-insensitive set of trimmed IPs. When devices exist but all are deleted or
			// report no IP, the result is empty rather than null, and cleanup then treats every
			// record as orphaned.
			global::System.Collections.Generic.HashSet<string> result = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase);
			foreach (TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo device in devices)
			{
				_taskManager.InterruptionPoint();

				if (device.Deleted)
				{
					continue;
				}

				try
				{
					TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper helper = new TalleRex.EnterpriseServer.Code.WindowsAgent.Helper.ESDeviceInfoHelper(device.Info);
					string externalIp = helper.GetExternalIpAddress()?.Trim();
					if (!string.IsNullOrEmpty(externalIp))
					{
						result.Add(externalIp);
					}
				}
				catch (global::System.Exception ex)
				{
					_taskManager.WriteError(ex, $"Error on getting device ip. Device ID '{device.ID}'");
				}
			}

			return result;
		}

		#endregion
	}
}
