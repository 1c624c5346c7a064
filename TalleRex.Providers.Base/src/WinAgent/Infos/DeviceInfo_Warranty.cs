/*
 * Holds warranty start and end dates; IsExpired compares the local current time with EndDate.
 */
using System;

namespace TalleRex.Providers.WinAgent.Infos
{
	public class DeviceInfo_Warranty : DeviceInfo_Data
	{
		public DateTime StartDate;
		public DateTime EndDate;

		public bool IsExpired
		{
			get {
				return DateTime.Now > EndDate;
			}
		}
	}
}
