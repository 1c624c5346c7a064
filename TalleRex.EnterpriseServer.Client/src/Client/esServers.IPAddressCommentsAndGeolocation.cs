/*
 * Exposes remote operations as client calls: listing IP addresses, releasing package addresses,
 * building spreadsheet reports, managing comments on unallocated addresses, reading IP geolocation
 * data and a map access token. Every call posts to an "esServers/..." path built by
 * EnviromentHelper.GetUri through the inherited SendPostRequestAsync. Most operations come in
 * pairs: an async method that awaits the request, and a blocking twin that runs the same request
 * through AsyncHelpers.RunSync. Every method checks the response's IsSuccess and throws the
 * exception the response supplies. Otherwise it returns the response's Data, or nothing when the
 * operation has no return type. Each request is built only from its own arguments, so the calls
 * can be made in any order.
 */
using System;
using TalleRex.Providers.Base.ResultObjects;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Base.BaseProxy.Base;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esServers : ServiceProxy
    {
		
		/// <summary>
		/// GetAllLocationsIPAddressesFormattedToGeneralAsync
		/// </summary>
		public async Task<IPAddressesPaged> GetAllLocationsIPAddressesFormattedToGeneralAsync(int packageId, int orgId, IPAddressPool pool, String filterColumn, String filterValue, String sortColumn, int startRow, int maximumRows, bool recursive, int locationId) {
            // Ten paging, filtering and sorting arguments travel together as one anonymous object.
            // Each property is named explicitly after its parameter, so renaming a parameter in
            // the signature does not change the request's property names. startRow and maximumRows
            // are forwarded untouched, with no check for zero or negative values.
            var result = await this.SendPostRequestAsync<IPAddressesPaged, dynamic>((EnviromentHelper.GetUri("esServers/GetAllLocationsIPAddressesFormattedToGeneral")), new {
				packageId = packageId,
				orgId = orgId,
				pool = pool,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				recursive = recursive,
				locationId = locationId
			});
			// A failed response never reaches the caller as a value. The check turns it into the
			// response's own exception, so callers handle errors with try/catch rather than by
			// inspecting a result flag.
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            // Data is passed on as received, with no null check.
            return result.Data;
		}
	
		/// <summary>
		/// DeallocateLocationPackageIPAddresses
		/// </summary>
		public ResultObject DeallocateLocationPackageIPAddresses(int packageId, int[] packageIPAddresses, bool remove) {
            // This is the blocking twin of the async method below. RunSync waits on the same
            // request, so the calling thread stays blocked until the server answers. Each method
            // names the endpoint path in its own string, so a path change must be made in both.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ResultObject, dynamic>((EnviromentHelper.GetUri("esServers/DeallocateLocationPackageIPAddresses")), new {
				packageId = packageId,
				packageIPAddresses = packageIPAddresses,
				remove = remove
			}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// DeallocateLocationPackageIPAddressesAsync
		/// </summary>
		public async Task<ResultObject> DeallocateLocationPackageIPAddressesAsync(int packageId, int[] packageIPAddresses, bool remove) {
            // packageIPAddresses is posted exactly as given. A null or empty array is not rejected
            // before the request is sent.
            var result = await this.SendPostRequestAsync<ResultObject, dynamic>((EnviromentHelper.GetUri("esServers/DeallocateLocationPackageIPAddresses")), new {
				packageId = packageId,
				packageIPAddresses = packageIPAddresses,
				remove = remove
			});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GenerateLocationsIPAddressesReportExcel
		/// </summary>
		public byte[] GenerateLocationsIPAddressesReportExcel(int itemId) {
            // Unlike the multi-argument calls, the body here is the bare itemId rather than an
            // object wrapping it. Wrapping it in an anonymous object would change the shape of
            // what is posted.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[], dynamic>((EnviromentHelper.GetUri("esServers/GenerateLocationsIPAddressesReportExcel")), itemId));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            // The report comes back as a raw byte array. Nothing here inspects its length or
            // content, so an empty array is returned as-is.
            return result.Data;
		}
	
		

		/// <summary>
		/// GenerateLocationsIPAddressesReportExcelAsync
		/// </summary>
		public async Task<byte[]> GenerateLocationsIPAddressesReportExcelAsync(int itemId) {
            // The body is the same bare integer as in the blocking version; the two must stay
            // aligned on both path and payload.
            var result = await this.SendPostRequestAsync<byte[], dynamic>((EnviromentHelper.GetUri("esServers/GenerateLocationsIPAddressesReportExcel")), itemId);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GenerateIPAddressesReportExcel
		/// </summary>
		public byte[] GenerateIPAddressesReportExcel(int serverId) {
            // serverId is posted as a bare integer, the same shape as the location report above
            // but on its own endpoint path.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[], dynamic>((EnviromentHelper.GetUri("esServers/GenerateIPAddressesReportExcel")), serverId));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GenerateIPAddressesReportExcelAsync
		/// </summary>
		public async Task<byte[]> GenerateIPAddressesReportExcelAsync(int serverId) {
            var result = await this.SendPostRequestAsync<byte[], dynamic>((EnviromentHelper.GetUri("esServers/GenerateIPAddressesReportExcel")), serverId);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GenerateSystemIPAddressesReportExcel
		/// </summary>
		public byte[] GenerateSystemIPAddressesReportExcel(int serverId) {
            // This method takes the same serverId argument and returns the same byte array type as
            // the report above. Only the URI string differs, so a mistyped path would quietly
            // fetch the other report.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[], dynamic>((EnviromentHelper.GetUri("esServers/GenerateSystemIPAddressesReportExcel")), serverId));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GenerateSystemIPAddressesReportExcelAsync
		/// </summary>
		public async Task<byte[]> GenerateSystemIPAddressesReportExcelAsync(int serverId) {
            var result = await this.SendPostRequestAsync<byte[], dynamic>((EnviromentHelper.GetUri("esServers/GenerateSystemIPAddressesReportExcel")), serverId);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GetUnallocatedIPAddressesCommentsWithDevicesInfo
		/// </summary>
		public LocationsIPAddressesDeviceInfo[] GetUnallocatedIPAddressesCommentsWithDevicesInfo(int itemId, bool includeNotAssociatedDeviceIps) {
            // includeNotAssociatedDeviceIps travels as a flag beside itemId. The client applies no
            // filtering itself; the array is returned exactly as the response holds it.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<LocationsIPAddressesDeviceInfo[], dynamic>((EnviromentHelper.GetUri("esServers/GetUnallocatedIPAddressesCommentsWithDevicesInfo")), new {
				itemId = itemId,
				includeNotAssociatedDeviceIps = includeNotAssociatedDeviceIps
			}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetUnallocatedIPAddressesCommentsWithDevicesInfoAsync
		/// </summary>
		public async Task<LocationsIPAddressesDeviceInfo[]> GetUnallocatedIPAddressesCommentsWithDevicesInfoAsync(int itemId, bool includeNotAssociatedDeviceIps) {
            // The payload matches the blocking version field for field, so both must change
            // together.
            var result = await this.SendPostRequestAsync<LocationsIPAddressesDeviceInfo[], dynamic>((EnviromentHelper.GetUri("esServers/GetUnallocatedIPAddressesCommentsWithDevicesInfo")), new {
				itemId = itemId,
				includeNotAssociatedDeviceIps = includeNotAssociatedDeviceIps
			});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GetUnallocatedIPAddressesComments
		/// </summary>
		public UnallocatedIPAddressComment[] GetUnallocatedIPAddressesComments(int itemId) {
            // This path and the single-comment path below differ by one letter, so edit these
            // strings with care.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<UnallocatedIPAddressComment[], dynamic>((EnviromentHelper.GetUri("esServers/GetUnallocatedIPAddressesComments")), itemId));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetUnallocatedIPAddressesCommentsAsync
		/// </summary>
		public async Task<UnallocatedIPAddressComment[]> GetUnallocatedIPAddressesCommentsAsync(int itemId) {
            var result = await this.SendPostRequestAsync<UnallocatedIPAddressComment[], dynamic>((EnviromentHelper.GetUri("esServers/GetUnallocatedIPAddressesComments")), itemId);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GetUnallocatedIPAddressesComment
		/// </summary>
		public UnallocatedIPAddressComment GetUnallocatedIPAddressesComment(int itemId, int id, string externalIP) {
            // id and externalIP are both sent, and externalIP is not checked for null. The
            // endpoint therefore receives whatever combination the caller supplies.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<UnallocatedIPAddressComment, dynamic>((EnviromentHelper.GetUri("esServers/GetUnallocatedIPAddressesComment")), new {
				itemId = itemId,
				id = id,
				externalIP = externalIP
			}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetUnallocatedIPAddressesCommentAsync
		/// </summary>
		public async Task<UnallocatedIPAddressComment> GetUnallocatedIPAddressesCommentAsync(int itemId, int id, string externalIP) {
            var result = await this.SendPostRequestAsync<UnallocatedIPAddressComment, dynamic>((EnviromentHelper.GetUri("esServers/GetUnallocatedIPAddressesComment")), new {
				itemId = itemId,
				id = id,
				externalIP = externalIP
			});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// AddUnallocatedIPAddressComment
		/// </summary>
		public void AddUnallocatedIPAddressComment(UnallocatedIPAddressComment data) {
            // The non-generic SendPostRequestAsync overload is used because nothing is read back.
            // The whole comment object is the body. Success is still checked, so a rejected add
            // surfaces as an exception instead of passing silently.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/AddUnallocatedIPAddressComment")), data));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		

		/// <summary>
		/// AddUnallocatedIPAddressCommentAsync
		/// </summary>
		public async Task AddUnallocatedIPAddressCommentAsync(UnallocatedIPAddressComment data) {
            var result = await this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/AddUnallocatedIPAddressComment")), data);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		/// <summary>
		/// UpdateUnallocatedIPAddressComment
		/// </summary>
		public void UpdateUnallocatedIPAddressComment(int itemId, int id, string comments, DateTime? lastSeen) {
            // lastSeen is nullable and its property is always present in the body, holding null
            // when no date is given. comments is forwarded without any check.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/UpdateUnallocatedIPAddressComment")), new {
				itemId = itemId,
				id = id,
				comments = comments,
				lastSeen = lastSeen
			}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		

		/// <summary>
		/// UpdateUnallocatedIPAddressCommentAsync
		/// </summary>
		public async Task UpdateUnallocatedIPAddressCommentAsync(int itemId, int id, string comments, DateTime? lastSeen) {
            // This call mirrors the blocking update, with the same four properties under the same
            // names.
            var result = await this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/UpdateUnallocatedIPAddressComment")), new {
				itemId = itemId,
				id = id,
				comments = comments,
				lastSeen = lastSeen
			});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		/// <summary>
		/// UpdateUnallocatedIPAddressCommentLastSeen
		/// </summary>
		public void UpdateUnallocatedIPAddressCommentLastSeen(int itemId, int id, DateTime? lastSeen) {
            // This call sends itemId, id and lastSeen without comments. It targets its own
            // endpoint; it is not the full update with one field dropped.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/UpdateUnallocatedIPAddressCommentLastSeen")), new {
				itemId = itemId,
				id = id,
				lastSeen = lastSeen
			}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		

		/// <summary>
		/// UpdateUnallocatedIPAddressCommentLastSeenAsync
		/// </summary>
		public async Task UpdateUnallocatedIPAddressCommentLastSeenAsync(int itemId, int id, DateTime? lastSeen) {
            var result = await this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/UpdateUnallocatedIPAddressCommentLastSeen")), new {
				itemId = itemId,
				id = id,
				lastSeen = lastSeen
			});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		/// <summary>
		/// GetIpGeolocation
		/// </summary>
		public IpGeolocationDataDbModel GetIpGeolocation(string externalIp) {
            // The bare externalIp string is the body, and a null string is passed through without
            // a guard.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<IpGeolocationDataDbModel, dynamic>((EnviromentHelper.GetUri("esServers/GetIpGeolocation")), externalIp));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetIpGeolocationAsync
		/// </summary>
		public async Task<IpGeolocationDataDbModel> GetIpGeolocationAsync(string externalIp) {
            var result = await this.SendPostRequestAsync<IpGeolocationDataDbModel, dynamic>((EnviromentHelper.GetUri("esServers/GetIpGeolocation")), externalIp);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GetIpGeolocationDataFromDb
		/// </summary>
		public IpGeolocationDataDbModel GetIpGeolocationDataFromDb(string externalIp) {
            // This method has the same argument and return type as GetIpGeolocation, so only the
            // URI string tells the two apart.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<IpGeolocationDataDbModel, dynamic>((EnviromentHelper.GetUri("esServers/GetIpGeolocationDataFromDb")), externalIp));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetIpGeolocationDataFromDbAsync
		/// </summary>
		public async Task<IpGeolocationDataDbModel> GetIpGeolocationDataFromDbAsync(string externalIp) {
            var result = await this.SendPostRequestAsync<IpGeolocationDataDbModel, dynamic>((EnviromentHelper.GetUri("esServers/GetIpGeolocationDataFromDb")), externalIp);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GetIpGeolocationDataByIds
		/// </summary>
		public IpGeolocationDataDbModel[] GetIpGeolocationDataByIds(int[] ids) {
            // ids is sent as the bare array. The returned array is not matched against the
            // requested ids here, so its order and length are whatever the response holds.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<IpGeolocationDataDbModel[], dynamic>((EnviromentHelper.GetUri("esServers/GetIpGeolocationDataByIds")), ids));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetIpGeolocationDataByIdsAsync
		/// </summary>
		public async Task<IpGeolocationDataDbModel[]> GetIpGeolocationDataByIdsAsync(int[] ids) {
            var result = await this.SendPostRequestAsync<IpGeolocationDataDbModel[], dynamic>((EnviromentHelper.GetUri("esServers/GetIpGeolocationDataByIds")), ids);
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// CheckIfIpGeolocationAPIEnabled
		/// </summary>
		public bool CheckIfIpGeolocationAPIEnabled() {
            // An empty anonymous object fills the body argument of the generic overload because
            // this operation takes no inputs. The returned bool is passed straight back.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, dynamic>((EnviromentHelper.GetUri("esServers/CheckIfIpGeolocationAPIEnabled")), new {}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// CheckIfIpGeolocationAPIEnabledAsync
		/// </summary>
		public async Task<bool> CheckIfIpGeolocationAPIEnabledAsync() {
            var result = await this.SendPostRequestAsync<bool, dynamic>((EnviromentHelper.GetUri("esServers/CheckIfIpGeolocationAPIEnabled")), new {});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// GetAzureMapsSasToken
		/// </summary>
		public AzureMapsSasToken GetAzureMapsSasToken() {
            // This call uses the same empty-body pattern as the check above. The token is not
            // cached here, so every call makes a fresh request.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<AzureMapsSasToken, dynamic>((EnviromentHelper.GetUri("esServers/GetAzureMapsSasToken")), new {}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		

		/// <summary>
		/// GetAzureMapsSasTokenAsync
		/// </summary>
		public async Task<AzureMapsSasToken> GetAzureMapsSasTokenAsync() {
            var result = await this.SendPostRequestAsync<AzureMapsSasToken, dynamic>((EnviromentHelper.GetUri("esServers/GetAzureMapsSasToken")), new {});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	
		/// <summary>
		/// CheckAndUpdateIpGeolocationDataFromApi
		/// </summary>
		public void CheckAndUpdateIpGeolocationDataFromApi(string ipAddress, int numberOfDaysBetweenIpGeolocationDataRefresh, int orgId, bool includeCheckIfApiEnabled) {
            // All four settings go out in one request, and nothing is returned.
            // numberOfDaysBetweenIpGeolocationDataRefresh is not range-checked, so zero or
            // negative values are forwarded unchanged.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/CheckAndUpdateIpGeolocationDataFromApi")), new {
				ipAddress = ipAddress,
				numberOfDaysBetweenIpGeolocationDataRefresh = numberOfDaysBetweenIpGeolocationDataRefresh,
				orgId = orgId,
				includeCheckIfApiEnabled = includeCheckIfApiEnabled
			}));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		

		/// <summary>
		/// CheckAndUpdateIpGeolocationDataFromApiAsync
		/// </summary>
		public async Task CheckAndUpdateIpGeolocationDataFromApiAsync(string ipAddress, int numberOfDaysBetweenIpGeolocationDataRefresh, int orgId, bool includeCheckIfApiEnabled) {
            // The property names must stay identical to those in the blocking version above, since
            // both post to the same path.
            var result = await this.SendPostRequestAsync((EnviromentHelper.GetUri("esServers/CheckAndUpdateIpGeolocationDataFromApi")), new {
				ipAddress = ipAddress,
				numberOfDaysBetweenIpGeolocationDataRefresh = numberOfDaysBetweenIpGeolocationDataRefresh,
				orgId = orgId,
				includeCheckIfApiEnabled = includeCheckIfApiEnabled
			});
			if(!result.IsSuccess) {
                throw result.GetException();
            }
		}
	
		/// <summary>
		/// GetServicePAMShadowGroups
		/// </summary>
		public ServicePAMShadowGroup[] GetServicePAMShadowGroups(int serviceId) {
            // serviceId is posted as a bare integer. In this file the operation exists only in
            // blocking form, so it holds the calling thread until the response arrives.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<ServicePAMShadowGroup[], dynamic>((EnviromentHelper.GetUri("esServers/GetServicePAMShadowGroups")), serviceId));
			if(!result.IsSuccess) {
                throw result.GetException();
            }
            return result.Data;
		}
	}
}
