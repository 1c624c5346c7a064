namespace TalleRex.Portal
{
	public partial class DevicesHelper
	{
		/// <summary>
		/// The forms the device screens call with a device's own PackageId (DeviceInfoBase.PackageId, nullable):
		/// a device without one links within the space the page is showing (PanelSecurity.PackageId), as the
		/// devices table does for every row.
		/// </summary>
		public static string GetDeviceEditUrl(string accountId, int deviceId, int itemId, string pid, int? packageId)
		{
			return GetDeviceEditUrl(accountId, deviceId, itemId, pid, packageId ?? PanelSecurity.PackageId);
		}

		public static string GetDeviceGridEditUrl(string accountId, int deviceId, int itemId, string pid, int? spaceId)
		{
			return GetDeviceGridEditUrl(accountId, deviceId, itemId, pid, spaceId ?? PanelSecurity.PackageId);
		}

		public static string GetCustomerDevicesPageUrl(int deviceId, int itemId, string pid, int? spaceId)
		{
			return GetCustomerDevicesPageUrl(deviceId, itemId, pid, spaceId ?? PanelSecurity.PackageId);
		}
	}
}
