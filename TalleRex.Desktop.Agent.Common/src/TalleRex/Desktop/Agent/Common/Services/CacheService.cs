/*
 * Keeps two process-wide values, an info string and a nullable device GUID, in static fields, and
 * logs a shortened form of the value on every read and write.
 */
using System;
using TalleRex.Desktop.Agent.Common.Helpers;

namespace TalleRex.Desktop.Agent.Common.Services
{
	public static class CacheService
	{
		private static string _info;
		/// <summary>
		/// Null until a caller sets it; readers get whatever was stored last.
		/// </summary>
		private static Guid? _deviceGuid;

		public static string Info
		{
			get
			{
				Log.For(typeof(CacheService)).Info($"GetCachedInfo {_info?.Ellipsis()}");
				return _info;
			}
			set
			{
				Log.For(typeof(CacheService)).Info($"SetCachedInfo {value?.Ellipsis()}");
				_info = value;
			}
		}

		public static Guid? DeviceGuid
		{
			get
			{
				Log.For(typeof(CacheService)).Info($"GetDeviceGuid {_deviceGuid?.Ellipsis()}");
				return _deviceGuid;
			}
			set
			{
				Log.For(typeof(CacheService)).Info($"SetDeviceGuid {value?.Ellipsis()}"); ;
				_deviceGuid = value;
			}
		}
	}
}
