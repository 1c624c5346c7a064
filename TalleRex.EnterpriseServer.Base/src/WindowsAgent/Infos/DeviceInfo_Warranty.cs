/*
 * Warranty period with public start and end fields. IsExpired compares local DateTime.Now against
 * EndDate each time it is read, and is true only when now is strictly after EndDate.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Warranty : DeviceInfo_Data
    {
        //Wariant bitiþ zamaný
        public DateTime EndDate;

        //Warrant baþlangýç zamaný
        public DateTime StartDate;

        public bool IsExpired
        {
            get
            {
                return (DateTime.Now > (EndDate)) ? true : false;
            }
        }

    }
}
