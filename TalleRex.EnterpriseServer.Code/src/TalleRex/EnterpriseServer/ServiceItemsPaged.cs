/*
 * Holds a record count and an array of service provider items as two plain get/set properties. No
 * check ties the count to the array's length.
 */
using TalleRex.Providers;

namespace TalleRex.EnterpriseServer
{
    public class ServiceItemsPaged
    {
        private int recordsCount;

        private ServiceProviderItem[] pageItems;

        public int RecordsCount
        {
            get
            {
                return recordsCount;
            }
            set
            {
                recordsCount = value;
            }
        }

        public ServiceProviderItem[] PageItems
        {
            get
            {
                return pageItems;
            }
            set
            {
                pageItems = value;
            }
        }
    }
}
