/*
 * Warranty window; IsExpired compares local now with EndDate, so an unset EndDate counts as
 * expired.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    public class DeviceInfo_Warranty : DeviceInfo_Data
    {
        public bool IsExpired => DateTime.Now > EndDate;

        public DateTime StartDate;
        public DateTime EndDate;
    }
}
