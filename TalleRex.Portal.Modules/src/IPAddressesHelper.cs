/*
 * Builds IP address lists for paged grids and for allocation drop-downs. The paged methods store
 * the last service result in a field, and the count method reads that field, so a page request
 * must come before its count. The drop-down methods fetch unassigned addresses and pick a
 * preparation routine by pool. For the VPS external pools, each external IP is paired with its
 * default gateway; for other pools, it is paired with the internal IP. Each routine removes
 * duplicate pairs, sorts them numerically by address, and maps every entry to a drop-down model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Utilities;
using TalleRex.EnterpriseServer;
using Version = System.Version;
using TalleRex.Portal.Code.Models;

namespace TalleRex.Portal
{
    public class IPAddressesHelper
    {
        /// <summary>
        /// Holds the last paged result, which the page and count methods share; it is null until a
        /// page method has run.
        /// </summary>
        private IPAddressesPaged ips;

        public IPAddressInfo[] GetIPAddressesPaged(IPAddressPool pool, int serverId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex)
        {
            // The service takes startRowIndex before maximumRows, which is the reverse of this
            // method's parameter order.
            this.ips = ES.Services.Servers.GetIPAddressesPaged(pool, serverId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);

            return this.ips.Items;
        }

        public int GetIPAddressesPagedCount(IPAddressPool pool, int serverId, string filterColumn, string filterValue)
        {
            // The filter arguments are ignored. The count comes from the result cached by the
            // latest page call, whichever page method made it.
            return this.ips.Count;
        }

        public IPAddressInfo[] GetIPAddressesPaged_GlobalGrid(IPAddressPool pool, int serverId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex)
        {
            // Global addresses come from the all-locations query and are also cached in ips, so
            // the count method still matches this page. Other pools fall back to the per-server
            // query.
            if (pool == IPAddressPool.GlobalIPAddresses)
            {
                this.ips = ES.Services.Servers.GetAllLocationsIPAddressesFormattedToGeneral(0, 0, pool, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows, false, 0);
                return this.ips.Items;
            }
            else
            {
                return GetIPAddressesPaged(pool, serverId, filterColumn, filterValue, sortColumn, maximumRows, startRowIndex);
            }
        }

        public List<IPAddressDdlModel> GetIPAddressesForAllocateDdl(int packageId, IPAddressPool pool = IPAddressPool.WebSites, string resourceGroup = "Web")
        {
            // The unallotted addresses are materialized into a list so the preparation routine can
            // regroup them. The default pool and resource group apply when the caller omits them.
            List<IPAddressInfo> ips = ES.Services.Servers.GetUnallottedIPAddresses(packageId, resourceGroup, pool, 0).ToList();
            // Both VPS external pools are keyed on external IP and gateway. Any other pool,
            // including the web sites default, is keyed on external and internal IP.
            if (pool == IPAddressPool.VpsExternalNetwork || pool == IPAddressPool.VpsExternalNetwork1)
            {
                return PrepareIPAddressDdlModelsForVPSGroups(ips, packageId);
            }
            else
            {
                return PrepareIPAddressDdlModelsForWebSitesGroup(ips, packageId);
            }
        }

        private List<IPAddressDdlModel> PrepareIPAddressDdlModelsForVPSGroups(List<IPAddressInfo> ips, int packageId)
        {
            List<IPAddressDdlModel> list = new List<IPAddressDdlModel>();

            try
            {
                ips = ips.GroupBy(o => new { o.ExternalIP, o.DefaultGateway })
                                          .Select(o => o.FirstOrDefault())
                                          .OrderBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP))
                                          .ThenBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.DefaultGateway) ? "0.0" : o.DefaultGateway))
                                          .ToList();
            }
            catch (Exception ex)
            {
                // A value that Version.Parse rejects, such as an IPv6 address or one with more
                // than four parts, throws here. After logging, ips is still the raw list, unsorted
                // and with duplicates, and the drop-down is built from it anyway.
                EventLoggerHelperGeneral.WriteError(ex, string.Format("Error on distinct or sorting ip addresses. VPS Groups. Package Id:'{0}'", packageId));
            }

            foreach (IPAddressInfo ip in ips)
            {
                string externalIp = ip.ExternalIP;
                if (!string.IsNullOrWhiteSpace(ip.DefaultGateway))
                {
                    externalIp = externalIp + "/" + ip.DefaultGateway;
                }
                list.Add(new IPAddressDdlModel
                {
                    ExternalIp = externalIp,
                    AddressId = ip.AddressId.ToString(),
                    Type = IPAddressDdlType.Default
                });
            }

            return list;
        }

        private List<IPAddressDdlModel> PrepareIPAddressDdlModelsForWebSitesGroup(List<IPAddressInfo> ips, int packageId)
        {
            List<IPAddressDdlModel> list = new List<IPAddressDdlModel>();

            try
            {
                // Uses the same dedupe and numeric sort as the VPS routine, but keyed on external
                // and internal IP.
                ips = ips.GroupBy(o => new { o.ExternalIP, o.InternalIP })
                                          .Select(o => o.FirstOrDefault())
                                          .OrderBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP))
                                          .ThenBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.InternalIP) ? "0.0" : o.InternalIP))
                                          .ToList();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, string.Format("Error on distinct or sorting ip addresses. Web Sites Group. Package Id:'{0}'", packageId));
            }

            foreach (IPAddressInfo ip in ips)
            {
                string externalIp = ip.ExternalIP;
                if (!string.IsNullOrWhiteSpace(ip.InternalIP))
                {
                    externalIp = externalIp + "/" + ip.InternalIP;
                }
                list.Add(new IPAddressDdlModel
                {
                    ExternalIp = externalIp,
                    AddressId = ip.AddressId.ToString(),
                    Type = IPAddressDdlType.Default
                });
            }

            return list;
        }

        /// <summary>
        /// Follows the same flow as GetIPAddressesForAllocateDdl, but over the package's unassigned
        /// address records, and defaults to the first VPS external pool.
        /// </summary>
        public List<IPAddressDdlModel> GetPackageIPAddressesForAllocateDdl(int packageId, int orgId = 0, IPAddressPool pool = IPAddressPool.VpsExternalNetwork)
        {
            List<PackageIPAddress> ips = ES.Services.Servers.GetPackageUnassignedIPAddresses(packageId, orgId, pool).ToList();
            if (pool == IPAddressPool.VpsExternalNetwork || pool == IPAddressPool.VpsExternalNetwork1)
            {
                return PreparePackageIPAddressDdlModelsForVPSGroups(ips, packageId);
            }
            else
            {
                return PreparePackageIPAddressDdlModelsForWebSitesGroup(ips, packageId);
            }
        }

        private List<IPAddressDdlModel> PreparePackageIPAddressDdlModelsForVPSGroups(List<PackageIPAddress> ips, int packageId)
        {
            List<IPAddressDdlModel> list = new List<IPAddressDdlModel>();

            try
            {
                // Deduplication and sorting mirror the VPS routine for unallotted addresses; if
                // parsing fails, the unsorted list is kept.
                ips = ips.GroupBy(o => new { o.ExternalIP, o.DefaultGateway })
                                          .Select(o => o.FirstOrDefault())
                                          .OrderBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP))
                                          .ThenBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.DefaultGateway) ? "0.0" : o.DefaultGateway))
                                          .ToList();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, string.Format("Error on distinct or sorting ip addresses. VPS Groups. Package Id:'{0}'", packageId));
            }

            foreach (PackageIPAddress ip in ips)
            {
                string externalIp = ip.ExternalIP;
                if (!string.IsNullOrWhiteSpace(ip.DefaultGateway))
                {
                    externalIp = externalIp + "/" + ip.DefaultGateway;
                }
                // The ID comes from PackageAddressID rather than AddressId, so callers get the
                // package address key instead of the server address ID used in the
                // unallotted-address lists.
                list.Add(new IPAddressDdlModel
                {
                    ExternalIp = externalIp,
                    AddressId = ip.PackageAddressID.ToString(),
                    Type = IPAddressDdlType.Default
                });
            }

            return list;
        }

        private List<IPAddressDdlModel> PreparePackageIPAddressDdlModelsForWebSitesGroup(List<PackageIPAddress> ips, int packageId)
        {
            List<IPAddressDdlModel> list = new List<IPAddressDdlModel>();

            try
            {
                // Keyed on external and internal IP, as in the web sites routine for unallotted
                // addresses.
                ips = ips.GroupBy(o => new { o.ExternalIP, o.InternalIP })
                                          .Select(o => o.FirstOrDefault())
                                          .OrderBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.ExternalIP) ? "0.0" : o.ExternalIP))
                                          .ThenBy(o => Version.Parse(string.IsNullOrWhiteSpace(o.InternalIP) ? "0.0" : o.InternalIP))
                                          .ToList();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, string.Format("Error on distinct or sorting ip addresses. Web Sites Group. Package Id:'{0}'", packageId));
            }

            foreach (PackageIPAddress ip in ips)
            {
                string externalIp = ip.ExternalIP;
                if (!string.IsNullOrWhiteSpace(ip.InternalIP))
                {
                    externalIp = externalIp + "/" + ip.InternalIP;
                }
                // Again the ID is PackageAddressID, and the text is external/internal or the
                // external IP alone.
                list.Add(new IPAddressDdlModel
                {
                    ExternalIp = externalIp,
                    AddressId = ip.PackageAddressID.ToString(),
                    Type = IPAddressDdlType.Default
                });
            }

            return list;
        }
    }
}
