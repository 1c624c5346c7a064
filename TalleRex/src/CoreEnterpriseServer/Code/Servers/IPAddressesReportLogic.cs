/*
 * Builds Excel reports of IP addresses and keeps last-seen times of unallocated customer IPs up to
 * date. The server report merges a server's pool addresses with location addresses, sorts them and
 * renders one row per address. The location reports build rows per organization by matching
 * location IPs against device external IPs taken from agent heartbeat data.
 * GenerateLocationsIPAddressesReportExcelGeneral then sorts those rows and renders them, with
 * unallocated addresses grouped under a heading at the end. Most failures are logged through the
 * task manager and swallowed, so callers get null, an empty list or partial data instead of an
 * exception.
 */
using System;
using TalleRex.EnterpriseServer;
using System.Linq;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Drawing.Imaging;
using TalleRex.CoreEnterpriseServer.Base.Cloud;
using TalleRex.CoreEnterpriseServer.Base.LicensingTables;
using TalleRex.CoreEnterpriseServer.Base.Servers;
using TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.Core.Common.Extensions;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Code.Servers
{
    /// <summary>
    /// Every controller is held as a Lazy and read through .Value, so building this class resolves
    /// none of them; each is created the first time a method uses it.
    /// </summary>
    public class IPAddressesReportLogic : IIPAddressesReportLogic
    {
        private Lazy<ITaskManager> _taskManager;
        private Lazy<IOrganizationController> _organizationController;
        private Lazy<IExchangeServerController> _exchangeServerController;
        private Lazy<IServerController> _serverController;
        private Lazy<IUserController> _userController;
        private Lazy<IWindowsAgentController> _windowsAgentController;

        public IPAddressesReportLogic(
            Lazy<ITaskManager> taskManager,
            Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IServerController> serverController,
            Lazy<IUserController> userController,
            Lazy<IWindowsAgentController> windowsAgentController)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _serverController = serverController;
            _userController = userController;
            _windowsAgentController = windowsAgentController;
        }

        /// <summary>
        /// Returns null when no organization has this id, or when anything inside throws; the error
        /// is logged first. Allocated and unallocated rows are both kept, and the customer columns
        /// are left out.
        /// </summary>
        public byte[] GenerateLocationsIPAddressesReportExcel(int itemId)
        {
            byte[] result;
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    return null;
                }

                var reportData = GetLocationsIPAddressesReportItemsForOrganization(organization, true);
                result = GenerateLocationsIPAddressesReportExcelGeneral(reportData);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, "Error on 'GetLocationsIPAddressesReportData'.");
                result = null;
            }

            return result;
        }

        /// <summary>
        /// No try block here: data errors are already handled in GetIPAddressesReportData, which
        /// falls back to an empty or partial list, so the worst case is a sheet with only the
        /// header row.
        /// </summary>
        public byte[] GenerateIPAddressesReportExcel(int serverId)
        {
            var reportData = GetIPAddressesReportData(serverId);
            var graphics = _exchangeServerController.Value.GetSimpleGraphics();
            var font = _exchangeServerController.Value.GetSimpleFont();
            // Row numbers start at 1 and use post-increment, so the header takes row 1 and the
            // first data row is row 2.
            uint rowIndex = 1;

            // The header's column widths seed this list; each data row's widths are merged into
            // it, and the result sizes the sheet's columns.
            List<double> width;
            var headerRow = _exchangeServerController.Value.SingleRow(graphics, font, out width, rowIndex++,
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
                "Comments");

            var rowsCollection = new List<Row>();
            foreach (var ip in reportData)
            {
                List<double> cellWidths;
                // Values must stay in header order. The "IP Address" column shows ExternalIP and
                // "NAT Address" shows InternalIP. Null fields become empty strings so each row has
                // exactly eleven cells.
                var row = _exchangeServerController.Value.SingleRow(graphics, font, out cellWidths, rowIndex++,
                    GetPoolFormattted(ip.PoolId),
                    ip.ExternalIP ?? string.Empty,
                    ip.InternalIP ?? string.Empty,
                    ip.DefaultGateway ?? string.Empty,
                    ip.SubnetMask ?? string.Empty,
                    ip.ServerName ?? string.Empty,
                    ip.Username ?? string.Empty,
                    ip.PackageName ?? string.Empty,
                    ip.ItemName ?? string.Empty,
                    ip.LocationName ?? string.Empty,
                    ip.Comments ?? string.Empty);

                _exchangeServerController.Value.MergeColumnInfo(width, cellWidths);
                rowsCollection.Add(row);
            }

            return _exchangeServerController.Value.GenerateExcelReportGeneral("IP Addresses", headerRow, rowsCollection.ToArray(), width);
        }

        /// <summary>
        /// Reads all pool addresses of the server as a single page (start 0, size int.MaxValue). It
        /// drops phone-number and location-pool entries from that list, then appends the location
        /// addresses from their own general-format query. If anything throws, the error is logged
        /// and whatever was built so far is returned, possibly empty or unsorted.
        /// </summary>
        private List<IPAddressInfo> GetIPAddressesReportData(int serverId)
        {
            var result = new List<IPAddressInfo>();
            try
            {
                result = _serverController.Value
                    .GetIPAddressesPaged(IPAddressPool.None, serverId, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items
                    .Where(x => x.PoolId != (int)IPAddressPool.PhoneNumbers && x.PoolId != (int)IPAddressPool.LocationIPAddresses)
                    .ToList();

                var locationsIpAddressesData =
                    _serverController.Value.GetAllLocationsIPAddressesFormattedToGeneral(
                        0, 0, IPAddressPool.LocationIPAddresses, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false, 0);

                result.AddRange(locationsIpAddressesData.Items.ToList());

                return result.OrderBy(o => o.PoolId).ThenBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP)).ToList();
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, "Error on 'GetIPAddressesReportData'.");
            }

            return result;
        }

        /// <summary>
        /// Enum.TryParse on a numeric string also succeeds for values the enum does not define.
        /// Those fall to the default branch, so every unrecognised id prints "Unknown".
        /// </summary>
        private string GetPoolFormattted(int poolId)
        {
            if (!Enum.TryParse(poolId.ToString(), out IPAddressPool pool))
            {
                pool = IPAddressPool.None;
            }

            switch (pool)
            {
                case IPAddressPool.General:
                    return "General";
                case IPAddressPool.WebSites:
                    return "Web Sites";
                case IPAddressPool.VpsExternalNetwork:
                    return "VPS External Network";
                case IPAddressPool.VpsManagementNetwork:
                    return "VPS Management Network";
                case IPAddressPool.PhoneNumbers:
                    return "Phone Numbers";
                case IPAddressPool.LocationIPAddresses:
                    return "Customer Location IP Addresses";
                case IPAddressPool.None:
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Covers all customers: the rows carry customer and organization names, so the two extra
        /// leading columns are switched on.
        /// </summary>
        public byte[] GenerateLocationsIPAddressesShedulerTaskReportExcel(bool includeAllIPAddresses)
        {
            var reportData = LocationsIPAddressesShedulerTaskReportData(includeAllIPAddresses);
            return GenerateLocationsIPAddressesReportExcelGeneral(reportData, true);
        }

        /// <summary>
        /// Loops over every user returned by GetUsers and every organization of each user, and adds
        /// their rows to one list. A failure for one customer is logged and the loop moves on. Rows
        /// already added for that customer's earlier organizations stay in the result.
        /// </summary>
        private List<LocationsIPAddressesReportItem> LocationsIPAddressesShedulerTaskReportData(bool includeAllIPAddresses)
        {
            var result = new List<LocationsIPAddressesReportItem>();
            var clients = _userController.Value.GetUsers(1, true);
            _taskManager.Value.Write($"Customers Count: {clients.Count}");
            foreach (var client in clients)
            {
                _taskManager.Value.Write($"Start for Customer: '{client.UserName}'");
                try
                {
                    var organizations = _organizationController.Value.GetAllOrganizationsByUserId(client.UserId);
                    _taskManager.Value.Write($"Organizations Count: {organizations.Count()}.");
                    foreach (var organization in organizations)
                    {
                        var orgIpRows = GetLocationsIPAddressesReportItemsForOrganization(organization, includeAllIPAddresses, client.UserName);

                        result.AddRange(orgIpRows);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
                _taskManager.Value.Write($"End for Customer:'{client.UserName}'");
            }

            return result;
        }

        /// <summary>
        /// Reads every device of the organization in one page and extracts each device's external
        /// and internal IP from its agent info. A device whose info cannot be read is logged and
        /// skipped. The remaining devices are then reduced to one entry per external IP.
        /// </summary>
        public List<LocationsIPAddressesDeviceInfo> GetDevicesReportItemInfo(int orgId, bool includeNotAssociatedDeviceIps = true)
        {
            var result = new List<LocationsIPAddressesDeviceInfo>();
            var items = _windowsAgentController.Value.GetDevicesPaged(organizationId: orgId, filterColumn: "", filterValue: "", sortColumn: "", startRow: 0, maximumRows: int.MaxValue).Items;
            foreach (var device in items)
            {
                try
                {
                    var deviceHelper = new ESDeviceInfoHelper(device.Info);
                    var extIp = deviceHelper.GetExternalIpAddress();
                    var intIp = deviceHelper.GetInternalIpAddress();
                    result.Add(new LocationsIPAddressesDeviceInfo
                    {
                        ExternalIP = extIp,
                        InternalIP = intIp,
                        DeviceName = device.Name,
                        IsDeleted = device.Deleted,
                        LastHeartbeat = device.LastHeartbeat
                    });
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex, $"Error on getting device ip. Device ID '{device.ID}'");
                }
            }

            result = result
                .GroupBy(x => x.ExternalIP)
                .Select(
                    k => new LocationsIPAddressesDeviceInfo
                    {
                        ExternalIP = k.Key,
                        LastHeartbeat = k.Max(x => x.LastHeartbeat),
                        IsDeleted = k.Min(x => x.IsDeleted),
                        NumberOfDevices = k.Count(),
                        AssociatedDevices = result.Where(t => t.ExternalIP == k.Key).Select(x=> x.DeviceName).ToList(),
                    }).ToList();


            // Matches each external IP to the first stored unallocated-IP comment with the same
            // address. A CommentId of 0 and an empty comment mark an IP that has no stored
            // comment.
            var comments = _serverController.Value.GetUnallocatedIPAddressesComments(orgId);
            foreach (var device in result)
            {
                var comment = comments.FirstOrDefault(x => device.ExternalIP == x.ExternalIP);
                if (comment != null)
                {
                    device.CommentId = comment.ID;
                    device.Comments = string.IsNullOrWhiteSpace(comment.Comments) ? string.Empty : comment.Comments;
                }
                else
                {
                    device.CommentId = 0;
                    device.Comments = string.Empty;
                }
            }

            // Adds an entry for each commented IP that no device reports. It has zero devices and
            // uses the comment's LastSeen as its heartbeat, so IPs seen earlier still appear.
            if (includeNotAssociatedDeviceIps)
            {
                foreach (var unallocatedIp in comments)
                {
                    var isDevideIp = result.FirstOrDefault(x => x.ExternalIP == unallocatedIp.ExternalIP);
                    if (isDevideIp == null)
                    {
                        var device = new LocationsIPAddressesDeviceInfo
                        {
                            ExternalIP = unallocatedIp.ExternalIP,
                            LastHeartbeat = unallocatedIp.LastSeen,
                            IsDeleted = false,
                            NumberOfDevices = 0,
                            AssociatedDevices = new List<string>(),
                            CommentId = unallocatedIp.ID,
                            Comments = string.IsNullOrWhiteSpace(unallocatedIp.Comments) ? string.Empty : unallocatedIp.Comments,
                            DeviceName = string.Empty,
                            InternalIP = string.Empty
                        };
                        result.Add(device);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Produces one row per location IP of the organization, plus rows for device IPs that are
        /// not among those location IPs. A row is unallocated when its location id is 0 or when it
        /// came only from a device. On an exception, the rows built so far are returned; the
        /// finally block always logs the end message.
        /// </summary>
        private List<LocationsIPAddressesReportItem> GetLocationsIPAddressesReportItemsForOrganization(
            Organization org,
            bool includeAllIPAddresses = false,
            string customerUsename = "")
        {
            _taskManager.Value.Write($"Start for Organization ID: '{org.Id}'. Organization Name: '{org.Name}'");
            var result = new List<LocationsIPAddressesReportItem>();
            try
            {
                var ips = _serverController.Value.GetAllLocationsIPAddresses(
                        org.PackageId,
                        org.Id,
                        IPAddressPool.LocationIPAddresses,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        0,
                        int.MaxValue).Items.ToList();

                // Called with the default true, so this list also holds commented IPs that have no
                // device, each with IsDeleted false.
                var devices = GetDevicesReportItemInfo(org.Id);

                foreach (var ip in ips)
                {
                    // The first grouped device entry with the same external IP decides the device
                    // columns. A deleted entry still supplies its heartbeat and count but does not
                    // mark the row as a device IP.
                    var device = devices.FirstOrDefault(a => a.ExternalIP == ip.ExternalIP);
                    result.Add(new LocationsIPAddressesReportItem
                    {
                        CustomerName = customerUsename,
                        OrganizationName = org.Name,
                        LocationName = ip.LocationName,
                        ExternalIP = ip.ExternalIP,
                        InternalIP = ip.InternalIP,
                        DefaultGateway = ip.DefaultGateway,
                        SubnetMask = ip.SubnetMask,
                        Comments = ip.Comments,
                        IsUnallocated = ip.LocationId == 0,
                        IsDeviceIP = device != null && !device.IsDeleted,
                        LastHeartbeat = device?.LastHeartbeat,
                        NumberOfDevices = device != null ? device.NumberOfDevices : 0,
                        AssociatedDevices = device != null ? device.AssociatedDevices : new List<string>()
                    });
                }

                // Only non-deleted entries whose IP appears in no location row are added. Entries
                // built from comments alone also pass this filter, so they show as device IPs with
                // zero devices.
                foreach (var ip in devices.Where(x => !x.IsDeleted).ToList())
                {
                    if (ips.All(a => a.ExternalIP != ip.ExternalIP))
                    {
                        result.Add(new LocationsIPAddressesReportItem
                        {
                            CustomerName = customerUsename,
                            OrganizationName = org.Name,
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
                        });
                    }
                }

                // Without includeAllIPAddresses, only unallocated rows are returned, whether they
                // came from location IPs or from devices.
                if (!includeAllIPAddresses)
                {
                    result = result.Where(x => x.IsUnallocated).ToList();
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write($"End for Organization ID: '{org.Id}'. Organization Name: '{org.Name}'");
            }

            return result;
        }

        /// <summary>
        /// Sorts allocated rows first, since false orders before true, then by customer,
        /// organization, location and numeric IP, as in GetIPAddressesReportData. This parse is not
        /// caught here, so an unparsable IP throws to the caller.
        /// </summary>
        private byte[] GenerateLocationsIPAddressesReportExcelGeneral(
            List<LocationsIPAddressesReportItem> reportData, 
            bool includeCustomerColumns = false)
        {
            // The sort puts all unallocated rows in one block at the end, so this flag inserts the
            // "Unallocated IP Addresses" heading once, just before the first of them.
            var add = false;
            reportData = reportData.OrderBy(x => x.IsUnallocated).ThenBy(x => x.CustomerName)
                .ThenBy(x => x.OrganizationName).ThenBy(o => o.LocationName).ThenBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP)).ToList();

            var graphics = _exchangeServerController.Value.GetSimpleGraphics();
            var font = _exchangeServerController.Value.GetSimpleFont();
            var headerCells = new List<string>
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

            // The two customer columns are prepended here and to each data row below, so headers
            // and cells stay aligned.
            if (includeCustomerColumns)
            {
                headerCells.InsertRange(0, new[] { "Customer Name", "Organization Name" });
            }

            uint rowIndex = 1;
            List<double> width;
            var headerRow = _exchangeServerController.Value.SingleRow(graphics, font, out width, rowIndex++, headerCells.ToArray());
            var rows = new List<Row>();
            foreach (var ip in reportData)
            {
                var cells = new List<string>
                {
                    ip.LocationName ?? string.Empty,
                    ip.ExternalIP ?? string.Empty,
                    ip.Comments ?? string.Empty,
                    ip.InternalIP ?? string.Empty,
                    ip.DefaultGateway ?? string.Empty,
                    ip.SubnetMask ?? string.Empty,
                    ip.IsUnallocated ? "Not Allocated" : "Allocated",
                    ip.LastHeartbeat != null ? ((DateTime)ip.LastHeartbeat).ToString("G") : string.Empty,
                    ip.IsDeviceIP ? "Device IP Address" : "Custom IP Address",
                    ip.NumberOfDevices.ToString(),
                    string.Join(", ", ip.AssociatedDevices)
                };

                if (includeCustomerColumns)
                {
                    cells.InsertRange(0, new[] { ip.CustomerName ?? string.Empty, ip.OrganizationName ?? string.Empty });
                }

                if (!add && ip.IsUnallocated)
                {
                    add = true;
                    // Two blank spacer rows separate the sections, but only when allocated rows
                    // come first. Their widths are discarded, so they do not affect column sizing.
                    if (rows.Count > 0)
                    {
                        List<double> widthEmptyRow;
                        rows.Add(_exchangeServerController.Value.SingleRow(graphics, font, out widthEmptyRow, rowIndex++, "" ));
                        rows.Add(_exchangeServerController.Value.SingleRow(graphics, font, out widthEmptyRow, rowIndex++, ""));
                    }

                    // rowIndex is passed by ref, so any rows the heading uses carry over into the
                    // next row number.
                    rows.Add(_exchangeServerController.Value.GenerateUsersListTotalRow(ref rowIndex, graphics, font, "Unallocated IP Addresses"));
                }

                List<double> widths;
                var row = _exchangeServerController.Value.SingleRow(graphics, font, out widths, rowIndex++, cells.ToArray());
                _exchangeServerController.Value.MergeColumnInfo(width, widths);
                rows.Add(row);
            }

            return _exchangeServerController.Value.GenerateExcelReportGeneral("Locations IP Addresses", headerRow, rows.ToArray(), width);
        }

        /// <summary>
        /// Refreshes the stored last-seen time of each unallocated-IP comment of the organization
        /// from current device data. Any failure stops the whole pass, is logged, and the end
        /// message is still written.
        /// </summary>
        public void UpdateLastSeenForUnallocatedIPAddresses(int orgId)
        {
            _taskManager.Value.Write($"Start updating last seen for unallocated ip addresses. Org ID: '{orgId}'.");
            try
            {
                var comments = _serverController.Value.GetUnallocatedIPAddressesComments(orgId);
                _taskManager.Value.Write($"Unallocated IP Addresses Count: {comments.Count}.");
                var devices = new List<LocationsIPAddressesDeviceInfo>();
                var items = _windowsAgentController.Value.GetDevicesPaged(organizationId: orgId, filterColumn: "", filterValue: "", sortColumn: "", startRow: 0, maximumRows: int.MaxValue).Items;
                _taskManager.Value.Write($"Devices Count: { items.Length}.");
                foreach (var device in items)
                {
                    try
                    {
                        // Unlike GetDevicesReportItemInfo, devices are not grouped here, and
                        // deleted devices are kept.
                        var deviceHelper = new ESDeviceInfoHelper(device.Info);
                        var extIp = deviceHelper.GetExternalIpAddress();
                        devices.Add(new LocationsIPAddressesDeviceInfo
                        {
                            ExternalIP = extIp,
                            DeviceName = device.Name,
                            IsDeleted = device.Deleted,
                            LastHeartbeat = device.LastHeartbeat
                        });
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex, $"Error on getting device ip. Device ID '{device.ID}'");
                    }
                }

                foreach (var comment in comments)
                {
                    // The first device in list order with the comment's IP sets the time, not the
                    // latest heartbeat among devices sharing it.
                    var localDevice = devices.FirstOrDefault(x => x.ExternalIP == comment.ExternalIP);
                    if (localDevice != null)
                    {
                        _serverController.Value.UpdateUnallocatedIPAddressCommentLastSeen(orgId, comment.ID, localDevice.LastHeartbeat);
                    }
                    else if(!comment.LastSeen.HasValue)
                    {
                        _serverController.Value.UpdateUnallocatedIPAddressCommentLastSeen(orgId, comment.ID, DateTime.Now);
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, $"Error on updating last seen for unallocated ip addresses. Org ID: '{orgId}'.");
            }
            finally
            {
                _taskManager.Value.Write($"End updating last seen for unallocated ip addresses. Org ID: '{orgId}'.");
            }
        }
    }
}
