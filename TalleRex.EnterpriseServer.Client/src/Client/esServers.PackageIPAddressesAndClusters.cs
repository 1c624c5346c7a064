#pragma warning disable CS1591
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Threading.Tasks;
using System.Data;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esServers : ServiceProxy
	{
		/// <summary>
		/// Returns one page of a package's IP addresses; the filter, sort, paging and recursive
		/// values are passed through unchanged, and the client does no filtering or paging itself.
		/// </summary>
		public async Task<PackageIPAddressesPaged> GetPackageIPAddressesAsync(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
		{
			// The anonymous object takes its property names from the parameter names, so renaming
			// a parameter also renames the property in the posted object, not just a local name.
			var response = await SendPostRequestAsync<PackageIPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetPackageIPAddresses"), new { packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive });
			// A failed response becomes an exception rather than a null or default result, so
			// callers receive Data only when IsSuccess is true.
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Same body as the package query plus locationId, posted to the location route; the result
		/// type is the same paged wrapper.
		/// </summary>
		public PackageIPAddressesPaged GetLocationPackageIPAddresses(int packageId, int orgId, IPAddressPool pool, int locationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
		{
			// RunSync receives a lambda rather than a started task, so the request is created and
			// sent inside the helper; the result and the success check are then handled as in the
			// async variant.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageIPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetLocationPackageIPAddresses"), new { packageId, orgId, pool, locationId, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<PackageIPAddressesPaged> GetLocationPackageIPAddressesAsync(int packageId, int orgId, IPAddressPool pool, int locationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
		{
			var response = await SendPostRequestAsync<PackageIPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetLocationPackageIPAddresses"), new { packageId, orgId, pool, locationId, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Posts only the package, organization and pool, with no filter values, and returns the
		/// count as a plain int taken from Data.
		/// </summary>
		public int GetPackageIPAddressesCount(int packageId, int orgId, IPAddressPool pool)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetPackageIPAddressesCount"), new { packageId, orgId, pool }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<int> GetPackageIPAddressesCountAsync(int packageId, int orgId, IPAddressPool pool)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetPackageIPAddressesCount"), new { packageId, orgId, pool });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Location counterpart of the count call; the body adds locationId to the three values the
		/// package count sends.
		/// </summary>
		public int GetLocationPackageIPAddressesCount(int packageId, int orgId, IPAddressPool pool, int locationId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetLocationPackageIPAddressesCount"), new { packageId, orgId, pool, locationId }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<int> GetLocationPackageIPAddressesCountAsync(int packageId, int orgId, IPAddressPool pool, int locationId)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/GetLocationPackageIPAddressesCount"), new { packageId, orgId, pool, locationId });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// The id is posted as a bare value, not wrapped in an object, so the body holds just the
		/// number rather than a named field.
		/// </summary>
		public PackageIPAddress GetPackageIPAddress(int packageAddressId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageIPAddress, object>(EnviromentHelper.GetUri("esServers/GetPackageIPAddress"), packageAddressId));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<PackageIPAddress> GetPackageIPAddressAsync(int packageAddressId)
		{
			var response = await SendPostRequestAsync<PackageIPAddress, object>(EnviromentHelper.GetUri("esServers/GetPackageIPAddress"), packageAddressId);
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Takes the same three arguments as the count call but returns the address records as an
		/// array.
		/// </summary>
		public PackageIPAddress[] GetPackageUnassignedIPAddresses(int packageId, int orgId, IPAddressPool pool)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageIPAddress[], object>(EnviromentHelper.GetUri("esServers/GetPackageUnassignedIPAddresses"), new { packageId, orgId, pool }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<PackageIPAddress[]> GetPackageUnassignedIPAddressesAsync(int packageId, int orgId, IPAddressPool pool)
		{
			var response = await SendPostRequestAsync<PackageIPAddress[], object>(EnviromentHelper.GetUri("esServers/GetPackageUnassignedIPAddresses"), new { packageId, orgId, pool });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// All three selectors (allocateRandom, addressesNumber and the addressId array) are sent
		/// together; the client does not choose between them, so which ones apply is up to the
		/// server.
		/// </summary>
		public ResultObject AllocatePackageIPAddresses(int packageId, int orgId, string groupName, IPAddressPool pool, bool allocateRandom, int addressesNumber, int[] addressId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AllocatePackageIPAddresses"), new { packageId, orgId, groupName, pool, allocateRandom, addressesNumber, addressId }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<ResultObject> AllocatePackageIPAddressesAsync(int packageId, int orgId, string groupName, IPAddressPool pool, bool allocateRandom, int addressesNumber, int[] addressId)
		{
			var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AllocatePackageIPAddresses"), new { packageId, orgId, groupName, pool, allocateRandom, addressesNumber, addressId });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Unlike the package allocation, this body has no random flag or number of addresses, only
		/// explicit ids plus locationId.
		/// </summary>
		public ResultObject AllocateLocationPackageIPAddresses(int packageId, int orgId, string groupName, IPAddressPool pool, int[] addressId, int locationId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AllocateLocationPackageIPAddresses"), new { packageId, orgId, groupName, pool, addressId, locationId }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<ResultObject> AllocateLocationPackageIPAddressesAsync(int packageId, int orgId, string groupName, IPAddressPool pool, int[] addressId, int locationId)
		{
			var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AllocateLocationPackageIPAddresses"), new { packageId, orgId, groupName, pool, addressId, locationId });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Returns nothing: the only outcome the caller sees is an exception when the response is
		/// unsuccessful.
		/// </summary>
		public void SyncIpAddresses(int[] addressId)
		{
			// The non-generic overload of SendPostRequestAsync is used because no Data is read
			// from the response.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esServers/SyncIpAddresses"), addressId));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
		}
		public async Task SyncIpAddressesAsync(int[] addressId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esServers/SyncIpAddresses"), addressId);
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
		}
		/// <summary>
		/// Takes no organization id or address list; the body carries only the package, group name
		/// and pool.
		/// </summary>
		public ResultObject AllocateMaximumPackageIPAddresses(int packageId, string groupName, IPAddressPool pool)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AllocateMaximumPackageIPAddresses"), new { packageId, groupName, pool }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<ResultObject> AllocateMaximumPackageIPAddressesAsync(int packageId, string groupName, IPAddressPool pool)
		{
			var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/AllocateMaximumPackageIPAddresses"), new { packageId, groupName, pool });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Posts the package id and address ids as named fields and returns the ResultObject in
		/// Data.
		/// </summary>
		public ResultObject DeallocatePackageIPAddresses(int packageId, int[] addressId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/DeallocatePackageIPAddresses"), new { packageId, addressId }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<ResultObject> DeallocatePackageIPAddressesAsync(int packageId, int[] addressId)
		{
			var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esServers/DeallocatePackageIPAddresses"), new { packageId, addressId });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Lists clusters; the call has no arguments, so every call sends the same request.
		/// </summary>
		public ClusterInfo[] GetClusters()
		{
			// An empty anonymous object is posted so that the request still has a body even though
			// there are no parameters.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ClusterInfo[], object>(EnviromentHelper.GetUri("esServers/GetClusters"), new {  }));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<ClusterInfo[]> GetClustersAsync()
		{
			var response = await SendPostRequestAsync<ClusterInfo[], object>(EnviromentHelper.GetUri("esServers/GetClusters"), new {  });
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// The ClusterInfo is posted as the whole body, not inside a named field, and the int read
		/// from Data is returned as is.
		/// </summary>
		public int AddCluster(ClusterInfo cluster)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddCluster"), cluster));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<int> AddClusterAsync(ClusterInfo cluster)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddCluster"), cluster);
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// The cluster id is posted as a bare value; the int returned is whatever Data holds, and
		/// the client does not interpret it.
		/// </summary>
		public int DeleteCluster(int clusterId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteCluster"), clusterId));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<int> DeleteClusterAsync(int clusterId)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteCluster"), clusterId);
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Raw DNS records come back as a System.Data DataSet rather than typed objects, so callers
		/// must read its tables and columns themselves.
		/// </summary>
		public DataSet GetRawDnsRecordsByService(int serviceId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByService"), serviceId));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<DataSet> GetRawDnsRecordsByServiceAsync(int serviceId)
		{
			var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByService"), serviceId);
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Same DataSet shape as the service query, selected by server id, which is posted as a
		/// bare value.
		/// </summary>
		public DataSet GetRawDnsRecordsByServer(int serverId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByServer"), serverId));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<DataSet> GetRawDnsRecordsByServerAsync(int serverId)
		{
			var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByServer"), serverId);
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
		/// <summary>
		/// Package-scoped DNS records; the package id is posted as a bare value, and the call goes
		/// through RunSync like the other synchronous variants.
		/// </summary>
		public DataSet GetRawDnsRecordsByPackage(int packageId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByPackage"), packageId));
			if ( !response.IsSuccess ) {
				throw response.GetException();
			}
			return response.Data;
		}
	}
}
