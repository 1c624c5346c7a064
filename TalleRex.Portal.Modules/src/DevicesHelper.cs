/*
 * Builds the device lists, counts, links and lookups for a portal devices grid from the Windows
 * agent service. GetDevicesPaged fetches every device of an item in one call, filters out deleted
 * ones, then narrows them in memory by a numeric status code, an online-only flag and a
 * "/Property/Value" string before slicing out one page. Its filtered list and total are kept in
 * instance fields, so GetDevicesPagedCount reports the total of the most recent GetDevicesPaged
 * call on the same instance and must run after it. The two count builders reuse GetDevicesPaged
 * with no filters and tally devices per status code or per property value, caching organization
 * settings per item, setting and device type. Static helpers build edit URLs, read the latest
 * agent version from session, check peer access and geocode an organization location.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.WinAgent;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Portal
{
	public partial class DevicesHelper
	{
		/// <summary>
		/// Result of the last GetDevicesPaged call after every in-memory filter, before paging.
		/// </summary>
		private DeviceInfo[] _notDeletedDevices;

		/// <summary>
		/// Raw service result of the last GetDevicesPaged call; its Count is overwritten by each
		/// filter so GetDevicesPagedCount returns the filtered total.
		/// </summary>
		private DevicesPaged _allDevices;

		private const string LAST_AGENT_VERSION_NAME = "LastAgentVersion";

		/// <summary>
		/// Matched case-insensitively against each site module's definition ID by GetModuleId and
		/// GetModule.
		/// </summary>
		private static readonly string _moduleName = "exchangeserver";

		private static readonly string _controllKey = "devices_grid";

		public static int GetModuleId()
		{
			// First throws InvalidOperationException when no configured module matches, so a site
			// without this module fails here rather than returning 0.
			return PortalConfiguration.Site.Modules.First((KeyValuePair<int, PageModule> x) => string.Equals(x.Value.ModuleDefinitionID, _moduleName, StringComparison.CurrentCultureIgnoreCase)).Key;
		}

		public static PageModule GetModule()
		{
			return PortalConfiguration.Site.Modules.First((KeyValuePair<int, PageModule> x) => string.Equals(x.Value.ModuleDefinitionID, _moduleName, StringComparison.CurrentCultureIgnoreCase)).Value;
		}

		/// <summary>
		/// Single-threaded settings cache scoped to one GetDevicesPaged call; the key joins item,
		/// setting and type, e.g. 15, 3, Workstation gives "15_3_Workstation", and a null setting
		/// id gives "15__Workstation". Whatever the service returns, null included, is stored and
		/// reused for later devices with the same key.
		/// </summary>
		public static OrganizationDeviceSettings GetOrganizationDeviceSettings(Dictionary<string, OrganizationDeviceSettings> cache, int itemId, int? settingId, DeviceType deviceType)
		{
			string key = string.Format("{0}_{1}_{2}", itemId, settingId, deviceType);
			if (!cache.ContainsKey(key))
			{
				cache.Add(key, ES.Services.WindowsAgent.GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType));
			}
			return cache[key];
		}

		/// <summary>
		/// Pulls every device of the item from the service (start 0, size int.MaxValue) and applies
		/// status, online and property filters locally, so paging with startRowIndex and
		/// maximumRows happens only on the final filtered list. Each filter that runs resets
		/// _allDevices.Count to the filtered length; when none runs, Count stays as the service
		/// reported it.
		/// </summary>
		public DeviceInfo[] GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex, string deviceFilterStatus, bool filterOnlineOnly, string filterWorkstationOnly, string filterServerOnly, string devicePropertyValue, int filterOrganizationLocationId = 0)
		{
			if (!string.IsNullOrEmpty(filterValue))
			{
				// A non-empty filter value is sent as %value%; null or empty is passed on
				// unchanged.
				filterValue = "%" + filterValue + "%";
			}
			if (maximumRows == 0)
			{
				// Zero rows means no page limit.
				maximumRows = int.MaxValue;
			}
			// A sort stored in session under "DevicesSort" takes precedence over the sortColumn
			// argument.
			string text = (string)HttpContext.Current.Session["DevicesSort"] ?? sortColumn;
			_allDevices = ES.Services.WindowsAgent.GetDevicesPaged(itemId, filterColumn, filterValue, text, 0, int.MaxValue, false, filterOrganizationLocationId, null);
			_notDeletedDevices = (from device in _allDevices.Items
				where !device.Deleted
				select device).ToArray();
			Dictionary<string, OrganizationDeviceSettings> settingsCache = new Dictionary<string, OrganizationDeviceSettings>();
			// Convert.ToInt32 turns a null status into 0 and throws FormatException on an empty or
			// non-numeric string; 0 and any code without a case leave the list unfiltered. The
			// codes line up with the keys counted in GetFilterCountCustomerDevices.
			switch (Convert.ToInt32(deviceFilterStatus))
			{
			case 4:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).AgentsNotUpToDate()
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 7:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).AntiVirusNotOptimal()
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 6:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).FirewallNotOptimal()
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 5:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).LowDriveSpace(GetOrganizationDeviceSettings(settingsCache, itemId, x.SettingId, x.DeviceType), x.DeviceSettings)
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 8:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).MissingUpdates()
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			// OnlineStatus is three-valued: false selects offline devices here, true online ones
			// in case 1, and null orphaned ones in case 3.
			case 2:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).OnlineStatus(GetOrganizationDeviceSettings(settingsCache, itemId, x.SettingId, x.DeviceType), x.LastHeartbeat) == false
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 1:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).OnlineStatus(GetOrganizationDeviceSettings(settingsCache, itemId, x.SettingId, x.DeviceType), x.LastHeartbeat) == true
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 3:
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).OnlineStatus(GetOrganizationDeviceSettings(settingsCache, itemId, x.SettingId, x.DeviceType), x.LastHeartbeat) == null
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 9:
				_notDeletedDevices = (from x in _notDeletedDevices
					where x.DeviceType == DeviceType.Workstation
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 10:
				_notDeletedDevices = (from x in _notDeletedDevices
					where x.DeviceType == DeviceType.Server
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 11:
				_notDeletedDevices = (from x in _notDeletedDevices
					where !new DeviceInfoHelper(x.Info).AzureAdJoined()
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			case 12:
				_notDeletedDevices = (from x in _notDeletedDevices
					where x.IntuneCompliantStatus == IntuneCompliantStatus.NotCompliant
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
				break;
			}
			// Applied after the status switch, so it can further narrow a status-filtered list,
			// e.g. status 9 plus this flag gives online workstations only.
			if (filterOnlineOnly)
			{
				_notDeletedDevices = (from x in _notDeletedDevices
					where new DeviceInfoHelper(x.Info).OnlineStatus(GetOrganizationDeviceSettings(settingsCache, itemId, x.SettingId, x.DeviceType), x.LastHeartbeat) == true
					select x).ToArray();
				_allDevices.Count = _notDeletedDevices.Length;
			}
			if (!string.IsNullOrEmpty(devicePropertyValue))
			{
				// Expected form is a leading segment, then a DevicePropertyFilter name, then the
				// value: "/AgentVersion/5.1" splits into "", "AgentVersion", "5.1". Strings with
				// fewer than three segments are ignored.
				string[] array = devicePropertyValue.Split('/');
				if (array.Length > 2)
				{
					string s = array[1];
					string dpv = array[2];
					// Enum.Parse throws ArgumentException for a name that isn't a
					// DevicePropertyFilter member; a valid name without a case here leaves the
					// list unchanged but still resets Count.
					switch ((DevicePropertyFilter)Enum.Parse(typeof(DevicePropertyFilter), s))
					{
					case DevicePropertyFilter.ExternalIpAddress:
						_notDeletedDevices = (from x in _notDeletedDevices
							where new DeviceInfoHelper(x.Info).GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddress) == dpv
							select x).ToArray();
						break;
					case DevicePropertyFilter.PublicIpAddress:
						_notDeletedDevices = (from x in _notDeletedDevices
							where new DeviceInfoHelper(x.Info).GetExternalIpAddress(DevicePropertyFilter.PublicIpAddress) == dpv
							select x).ToArray();
						break;
					case DevicePropertyFilter.AgentVersion:
						_notDeletedDevices = (from x in _notDeletedDevices
							where new DeviceInfoHelper(x.Info).GetAgentVersion() == dpv
							select x).ToArray();
						break;
					case DevicePropertyFilter.OperatingSystem:
						_notDeletedDevices = (from x in _notDeletedDevices
							where new DeviceInfoHelper(x.Info).GetOS() == dpv
							select x).ToArray();
						break;
					}
					_allDevices.Count = _notDeletedDevices.Length;
				}
			}
			// Skip past the end yields an empty array rather than an error.
			return _notDeletedDevices.Skip(startRowIndex).Take(maximumRows).ToArray();
		}

		/// <summary>
		/// Forwards to GetDevicesPaged with no property filter; selectedCustomer is not passed on.
		/// </summary>
		public DeviceInfo[] GetCustomerDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex, string deviceFilterStatus, string selectedCustomer, bool filterOnlineOnly, int filterOrganizationLocationId, string filterWorkstationOnly, string filterServerOnly)
		{
			return GetDevicesPaged(itemId, filterColumn, filterValue, sortColumn, maximumRows, startRowIndex, deviceFilterStatus, filterOnlineOnly, filterWorkstationOnly, filterServerOnly, "", filterOrganizationLocationId).ToArray();
		}

		/// <summary>
		/// Thread-safe variant used from parallel code: a miss calls the service, wraps any
		/// failure, including a null service, in an Exception whose InnerException holds the cause,
		/// and refuses to cache a null result. Two threads missing the same key may both call the
		/// service; TryAdd keeps whichever result lands first and both read that stored value back.
		/// </summary>
		public static OrganizationDeviceSettings GetOrganizationDeviceSettings(esWindowsAgent service, ConcurrentDictionary<string, OrganizationDeviceSettings> cache, int itemId, int? settingId, DeviceType deviceType)
		{
			string key = $"{itemId}_{settingId}_{deviceType}";
			if (!cache.ContainsKey(key))
			{
				OrganizationDeviceSettings organizationDeviceSettings = null;
				try
				{
					if (service == null)
					{
						throw new ArgumentNullException("service is null");
					}
					organizationDeviceSettings = service.GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType);
				}
				catch (Exception ex)
				{
					throw new Exception($"esWindowsAgent.GetOrganizationDeviceSettingsBySettingId({itemId}, {settingId}, {deviceType}) execution failed (see InnerException)", ex);
				}
				if (organizationDeviceSettings == null)
				{
					throw new Exception($"esWindowsAgent.GetOrganizationDeviceSettingsBySettingId({itemId}, {settingId}, {deviceType}) result is null");
				}
				cache.TryAdd(key, organizationDeviceSettings);
			}
			return cache[key];
		}

		/// <summary>
		/// Maps IP addresses to device IDs by loading all non-deleted devices (status "0" means no
		/// status filter) and comparing each device's trimmed external address with the trimmed
		/// inputs. Null inputs are dropped, and a device whose address is null never matches.
		/// Result order follows dictionary enumeration, not input order.
		/// </summary>
		public static int[] GetDeviceIdsByIPAddresses(int itemId, string[] ipAddresses)
		{
			DevicesHelper devicesHelper = new DevicesHelper();
			Dictionary<int, string> notDeletedDeviceIdsAndIps = (from d in devicesHelper.GetDevicesPaged(itemId, "", "", "", int.MaxValue, 0, "0", false, "", "", "", -1)
				select new
				{
					Id = d.ID,
					Ip = new DeviceInfoHelper(d.Info).GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddress)?.Trim()
				}).ToDictionary(d => d.Id, d => d.Ip);
			ipAddresses = (from a in ipAddresses.Where((string a) => a != null)
				select a.Trim()).ToArray();
			return (from d in notDeletedDeviceIdsAndIps.Where((KeyValuePair<int, string> d) => ipAddresses.Contains(d.Value))
				select d.Key).ToArray();
		}

		/// <summary>
		/// Returns device counts keyed by the same status codes GetDevicesPaged accepts, with key 0
		/// holding the total. A key is created only when at least one device matches, so callers
		/// must treat a missing key as zero.
		/// </summary>
		public Dictionary<int, int> GetFilterCountCustomerDevices(int itemId, string selectedCustomer, bool onlineOnly, int organizationLocationId)
		{
			// Loaded unfiltered; the online-only rule is applied below using the thread-safe
			// settings cache instead.
			DeviceInfo[] customerDevices = GetDevicesPaged(itemId, "", "", "", int.MaxValue, 0, "0", filterOnlineOnly: false, "", "", "", organizationLocationId);
			ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache = new ConcurrentDictionary<string, OrganizationDeviceSettings>();
			int propertyNone = 0;
			int propertyOnlineDevices = 1;
			int propertyOfflineDevices = 2;
			int propertyOrphanedDevices = 3;
			int propertyAgentsNotUpToDate = 4;
			int propertyLowDriveSpace = 5;
			int propertyFirewallNotOptimal = 6;
			int propertyAntiVirusNotOptimal = 7;
			int propertyMissingUpdates = 8;
			int propertyWorkstation = 9;
			int propertyServer = 10;
			int propertyNotConnectedAzure = 11;
			int propertyNotJoinedIntune = 12;
			esWindowsAgent service = ES.Services.WindowsAgent;
			if (service == null)
			{
				throw new Exception("ES.Services.WindowsAgent is null");
			}
			// Settings are fetched serially for each distinct item/setting/type combination before
			// the parallel loop, so the loop finds them already cached and the service is called
			// once per combination.
			var deviceSettingKeys = customerDevices.Select((DeviceInfo customerDevice) => new
			{
				ItemId = customerDevice.ItemID,
				SettingId = customerDevice.SettingId,
				DeviceType = customerDevice.DeviceType
			}).Distinct();
			foreach (var deviceSettingKey in deviceSettingKeys)
			{
				settingsCache.TryAdd($"{deviceSettingKey.ItemId}_{deviceSettingKey.SettingId}_{deviceSettingKey.DeviceType}", GetOrganizationDeviceSettings(service, settingsCache, deviceSettingKey.ItemId, deviceSettingKey.SettingId, deviceSettingKey.DeviceType));
			}
			if (onlineOnly)
			{
				customerDevices = (from cd in customerDevices.ToList()
					where new DeviceInfoHelper(cd.Info).OnlineStatus(GetOrganizationDeviceSettings(service, settingsCache, cd.ItemID, cd.SettingId, cd.DeviceType), cd.LastHeartbeat) == true
					select cd).ToArray();
			}
			ConcurrentDictionary<int, int> filterCountCustomerDevices = new ConcurrentDictionary<int, int>();
			// Key 0 is set to the device count after the optional online filter, so with
			// onlineOnly it is the online total.
			filterCountCustomerDevices.AddOrUpdate(propertyNone, customerDevices.Length, (int key, int oldValue) => customerDevices.Length);
			// Read once here, on the request thread, so the parallel workers don't touch the
			// session; see LastAgentVersion for what happens when the lookup fails.
			string lastAgentVersion = LastAgentVersion;
			// Each device is tested against every category independently, so one device can add to
			// several counters; AddOrUpdate keeps the increments atomic across threads. Online,
			// offline and orphaned are exclusive because they test true, false and no value of the
			// same status.
			Parallel.ForEach(customerDevices, delegate(DeviceInfo customerDevice)
			{
				DeviceInfoHelper deviceInfoHelper = new DeviceInfoHelper();
				deviceInfoHelper.DeserializeDeviceInfo(customerDevice.Info);
				if (deviceInfoHelper.OnlineStatus(GetOrganizationDeviceSettings(service, settingsCache, customerDevice.ItemID, customerDevice.SettingId, customerDevice.DeviceType), customerDevice.LastHeartbeat) == true)
				{
					filterCountCustomerDevices.AddOrUpdate(propertyOnlineDevices, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (deviceInfoHelper.OnlineStatus(GetOrganizationDeviceSettings(service, settingsCache, customerDevice.ItemID, customerDevice.SettingId, customerDevice.DeviceType), customerDevice.LastHeartbeat) == false)
				{
					filterCountCustomerDevices.AddOrUpdate(propertyOfflineDevices, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (!deviceInfoHelper.OnlineStatus(GetOrganizationDeviceSettings(service, settingsCache, customerDevice.ItemID, customerDevice.SettingId, customerDevice.DeviceType), customerDevice.LastHeartbeat).HasValue)
				{
					filterCountCustomerDevices.AddOrUpdate(propertyOrphanedDevices, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (deviceInfoHelper.AgentsNotUpToDate(lastAgentVersion))
				{
					filterCountCustomerDevices.AddOrUpdate(propertyAgentsNotUpToDate, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (deviceInfoHelper.LowDriveSpace(GetOrganizationDeviceSettings(service, settingsCache, customerDevice.ItemID, customerDevice.SettingId, customerDevice.DeviceType), customerDevice.DeviceSettings))
				{
					filterCountCustomerDevices.AddOrUpdate(propertyLowDriveSpace, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (deviceInfoHelper.FirewallNotOptimal())
				{
					filterCountCustomerDevices.AddOrUpdate(propertyFirewallNotOptimal, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (deviceInfoHelper.AntiVirusNotOptimal())
				{
					filterCountCustomerDevices.AddOrUpdate(propertyAntiVirusNotOptimal, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (deviceInfoHelper.MissingUpdates())
				{
					filterCountCustomerDevices.AddOrUpdate(propertyMissingUpdates, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (customerDevice.DeviceType == DeviceType.Workstation)
				{
					filterCountCustomerDevices.AddOrUpdate(propertyWorkstation, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (customerDevice.DeviceType == DeviceType.Server)
				{
					filterCountCustomerDevices.AddOrUpdate(propertyServer, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (!deviceInfoHelper.AzureAdJoined())
				{
					filterCountCustomerDevices.AddOrUpdate(propertyNotConnectedAzure, 1, (int key, int oldValue) => oldValue + 1);
				}
				if (customerDevice.IntuneCompliantStatus == IntuneCompliantStatus.NotCompliant)
				{
					filterCountCustomerDevices.AddOrUpdate(propertyNotJoinedIntune, 1, (int key, int oldValue) => oldValue + 1);
				}
			});
			return filterCountCustomerDevices.ToDictionary((KeyValuePair<int, int> entry) => entry.Key, (KeyValuePair<int, int> entry) => entry.Value);
		}

		/// <summary>
		/// Builds the property filter dropdown: a "None" group with the device total followed by
		/// groups for external IP, public IP, agent version and operating system, each listing
		/// distinct values with how many devices share them.
		/// </summary>
		public IEnumerable<DevicePropertyDropdownModel> GetFilterPropertiesCustomerDevices(int itemId, string selectedCustomer, bool onlineOnly, int organizationLocationId)
		{
			DeviceInfo[] customerDevices = GetDevicesPaged(itemId, "", "", "", int.MaxValue, 0, "0", filterOnlineOnly: false, "", "", "", organizationLocationId);
			ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache = new ConcurrentDictionary<string, OrganizationDeviceSettings>();
			esWindowsAgent service = ES.Services.WindowsAgent;
			if (service == null)
			{
				throw new Exception("ES.Services.WindowsAgent is null");
			}
			if (onlineOnly)
			{
				customerDevices = (from cd in customerDevices.ToList()
					where new DeviceInfoHelper(cd.Info).OnlineStatus(GetOrganizationDeviceSettings(service, settingsCache, cd.ItemID, cd.SettingId, cd.DeviceType), cd.LastHeartbeat) == true
					select cd).ToArray();
			}
			ConcurrentDictionary<string, int> externalIpCount = new ConcurrentDictionary<string, int>();
			ConcurrentDictionary<string, int> externalIpV6Count = new ConcurrentDictionary<string, int>();
			ConcurrentDictionary<string, int> agentVersionCount = new ConcurrentDictionary<string, int>();
			ConcurrentDictionary<string, int> operatingSystemCount = new ConcurrentDictionary<string, int>();
			List<DevicePropertyDropdownModel> result = new List<DevicePropertyDropdownModel>();
			// Group values 0 to 4 are fixed; public IP is 4 even though it is listed second.
			DevicePropertyDropdownModel notFilteredModelItem = new DevicePropertyDropdownModel
			{
				Value = 0,
				Name = DevicePropertyFilter.None.ToString(),
				Count = customerDevices.Length,
				Items = new List<DevicePropertyDropdownModelItem>()
			};
			DevicePropertyDropdownModel externalIpModelItem = new DevicePropertyDropdownModel
			{
				Value = 1,
				Name = DevicePropertyFilter.ExternalIpAddress.ToString(),
				Items = new List<DevicePropertyDropdownModelItem>()
			};
			DevicePropertyDropdownModel externalIpV6ModelItem = new DevicePropertyDropdownModel
			{
				Value = 4,
				Name = DevicePropertyFilter.PublicIpAddress.ToString(),
				Items = new List<DevicePropertyDropdownModelItem>()
			};
			DevicePropertyDropdownModel agentVersionModelItem = new DevicePropertyDropdownModel
			{
				Value = 2,
				Name = DevicePropertyFilter.AgentVersion.ToString(),
				Items = new List<DevicePropertyDropdownModelItem>()
			};
			DevicePropertyDropdownModel operatingSystemModelItem = new DevicePropertyDropdownModel
			{
				Value = 3,
				Name = DevicePropertyFilter.OperatingSystem.ToString(),
				Items = new List<DevicePropertyDropdownModelItem>()
			};
			DeviceInfo[] array = customerDevices;
			// Devices with an empty address are skipped, as are those whose agent version or OS is
			// the "No info" placeholder, so those devices never appear in a group.
			foreach (DeviceInfo d in array)
			{
				DeviceInfoHelper deviceInfoHelper = new DeviceInfoHelper(d.Info);
				string externalIpAddress = deviceInfoHelper.GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddress);
				if (!string.IsNullOrEmpty(externalIpAddress))
				{
					externalIpCount.AddOrUpdate(externalIpAddress, 1, (string key, int oldValue) => oldValue + 1);
				}
				string externalIpAddress2 = deviceInfoHelper.GetExternalIpAddress(DevicePropertyFilter.PublicIpAddress);
				if (!string.IsNullOrEmpty(externalIpAddress2))
				{
					externalIpV6Count.AddOrUpdate(externalIpAddress2, 1, (string key, int oldValue) => oldValue + 1);
				}
				string agentVersion = deviceInfoHelper.GetAgentVersion();
				if (agentVersion != "No info")
				{
					agentVersionCount.AddOrUpdate(agentVersion, 1, (string key, int oldValue) => oldValue + 1);
				}
				string oS = deviceInfoHelper.GetOS();
				if (oS != "No info")
				{
					operatingSystemCount.AddOrUpdate(oS, 1, (string key, int oldValue) => oldValue + 1);
				}
			}
			// Items follow the dictionary's enumeration order, which is not sorted.
			externalIpCount.ToList().ForEach(delegate(KeyValuePair<string, int> d)
			{
				externalIpModelItem.Items.Add(new DevicePropertyDropdownModelItem
				{
					Name = d.Key,
					Value = d.Key,
					Count = d.Value
				});
			});
			externalIpV6Count.ToList().ForEach(delegate(KeyValuePair<string, int> d)
			{
				externalIpV6ModelItem.Items.Add(new DevicePropertyDropdownModelItem
				{
					Name = d.Key,
					Value = d.Key,
					Count = d.Value
				});
			});
			agentVersionCount.ToList().ForEach(delegate(KeyValuePair<string, int> d)
			{
				agentVersionModelItem.Items.Add(new DevicePropertyDropdownModelItem
				{
					Name = d.Key,
					Value = d.Key,
					Count = d.Value
				});
			});
			operatingSystemCount.ToList().ForEach(delegate(KeyValuePair<string, int> d)
			{
				operatingSystemModelItem.Items.Add(new DevicePropertyDropdownModelItem
				{
					Name = d.Key,
					Value = d.Key,
					Count = d.Value
				});
			});
			// A group's Count is the number of devices that had that property, e.g. addresses a, a
			// and b give items a:2 and b:1 and a Count of 3, which can be below the None total.
			externalIpModelItem.Count = externalIpCount.Sum((KeyValuePair<string, int> d) => d.Value);
			externalIpV6ModelItem.Count = externalIpV6Count.Sum((KeyValuePair<string, int> d) => d.Value);
			agentVersionModelItem.Count = agentVersionCount.Sum((KeyValuePair<string, int> d) => d.Value);
			operatingSystemModelItem.Count = operatingSystemCount.Sum((KeyValuePair<string, int> d) => d.Value);
			result.Add(notFilteredModelItem);
			result.Add(externalIpModelItem);
			result.Add(externalIpV6ModelItem);
			result.Add(agentVersionModelItem);
			result.Add(operatingSystemModelItem);
			return result;
		}

		/// <summary>
		/// Ignores its arguments and returns the total left by the most recent GetDevicesPaged call
		/// on this instance; _allDevices is null until that call has run.
		/// </summary>
		public int GetDevicesPagedCount(int itemId, string filterColumn, string filterValue, bool deauthorized)
		{
			return _allDevices.Count;
		}

		public static string GetDeviceEditUrl(string accountId, int deviceId, int itemId, string pid, int packageId)
		{
			string[] controlParams = new string[3]
			{
				"AccountID=" + accountId.ToString(),
				"DeviceID=" + deviceId,
				"ItemID=" + ((PanelRequest.ItemID != 0) ? PanelRequest.ItemID : itemId)
			};
			return VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID", packageId.ToString(), "device_details", controlParams));
		}

		/// <summary>
		/// Same link as GetDeviceEditUrl but always uses the passed itemId and takes the space ID
		/// directly.
		/// </summary>
		public static string GetDeviceGridEditUrl(string accountId, int deviceId, int itemId, string pid, int spaceId)
		{
			string[] controlParams = new string[3]
			{
				"AccountID=" + accountId,
				"DeviceID=" + deviceId,
				"ItemID=" + itemId
			};
			return VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID", spaceId.ToString(), "device_details", controlParams));
		}

		/// <summary>
		/// Links to the devices list control rather than device details, carrying only device and
		/// item IDs.
		/// </summary>
		public static string GetCustomerDevicesPageUrl(int deviceId, int itemId, string pid, int spaceId)
		{
			string[] controlParams = new string[2]
			{
				"DeviceID=" + deviceId,
				"ItemID=" + itemId
			};
			return VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat(pid, GetModuleId(), "SpaceID", spaceId.ToString(), "devices", controlParams));
		}

		public static bool IsDeviceOnline(DateTime dt)
		{
			// Online means seen within the last 600 seconds of local time: a heartbeat 9 minutes
			// ago is online, one 11 minutes ago is not.
			return dt.AddSeconds(600.0) >= DateTime.Now;
		}

		/// <summary>
		/// Caches the service's latest agent version in the user session, so the service is asked
		/// at most once per session while the call succeeds.
		/// </summary>
		public static string LastAgentVersion
		{
			get
			{
				try
				{
					if (HttpContext.Current.Session["LastAgentVersion"] == null)
					{
						HttpContext.Current.Session["LastAgentVersion"] = ES.Services.WindowsAgent.GetLatestAgentVersionNumber();
					}
					return HttpContext.Current.Session["LastAgentVersion"].ToString();
				}
				catch (Exception)
				{
					// On failure, version 1.0 is stored before rethrowing, so this call throws but
					// later calls in the same session return "1.0" without retrying the service.
					HttpContext.Current.Session["LastAgentVersion"] = new Version(1, 0);
					throw;
				}
			}
		}

		/// <summary>
		/// Only Write or Delete access to the ScreenConnect connection permission under Devices
		/// grants access; any other access level denies it.
		/// </summary>
		public static bool HasPeerAccessToScreenConnect()
		{
			RoleAccessType roleAccess = PeerRoleHelper.GetRoleAccess("Devices", "screenconnect_connection");
			if (roleAccess == RoleAccessType.Delete || roleAccess == RoleAccessType.Write)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns "lat,lon" for the location's first match from the Azure Maps address search, or
		/// null when the location ID is null or 0, the location has no street address, or the
		/// search returns no results.
		/// </summary>
		public static string GetGeolocationByOrgLocationId(int itemId, int? orgLocationId, string apiKey, esOrganizations service = null)
		{
			if (orgLocationId.GetValueOrDefault() == 0)
			{
				return null;
			}
			// The optional service argument replaces the default organizations service when given.
			OrganizationLocation organizationLocation = (service ?? ES.Services.Organizations).GetOrganizationLocation(itemId, orgLocationId.Value);
			if (!string.IsNullOrEmpty(organizationLocation.Address))
			{
				// Address, city, state and country are joined with commas and URI-escaped as a
				// single free-text query.
				string requestUri = organizationLocation.Address + ", " + organizationLocation.City + ", " + organizationLocation.State + ", " + organizationLocation.Country;
				using (WebClient client = new WebClient())
				{
					JToken jToken = JsonConvert.DeserializeObject<JToken>(client.DownloadString("https://atlas.microsoft.com/search/address/json?api-version=1.0&query=" + Uri.EscapeDataString(requestUri) + "&subscription-key=" + apiKey));
					// Only the first result's position is used, even when the search returns
					// several matches.
					if (jToken["results"].HasValues)
					{
						return $"{jToken["results"].First()["position"]["lat"]},{jToken["results"].First()["position"]["lon"]}";
					}
				}
			}
			return null;
		}
	}
}
