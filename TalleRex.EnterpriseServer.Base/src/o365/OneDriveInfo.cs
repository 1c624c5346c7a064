namespace TalleRex.EnterpriseServer.Base.o365
{
    using System;

    /// <summary>
    /// OneDrive storage details for one URL.
    /// </summary>
    public class OneDriveInfo
    {
        /// <summary>
        /// Ceiling at which ItemsNumberTitle stops showing the exact count.
        /// </summary>
        public static readonly int MaxCalculatedItemsNumber = 1000;
        public string Url { get; set; }

        public string UrlTitle { get; set; }

        public double StorageQuotaMB { get; set; }

        public double StorageUsageCurrentMB { get; set; }

        /// <summary>
        /// Goes negative when usage exceeds quota: 1024 - 1100 = -76.
        /// </summary>
        public double StorageAvailableMB
        {
            get
            {
                return StorageQuotaMB - StorageUsageCurrentMB;
            }
        }

        public string Owner { get; set; }

        public DateTime? LastContentModifiedDate { get; set; }

        /// <summary>
        /// Null stays null. An Unspecified kind is treated as UTC by ToLocalTime.
        /// </summary>
        public DateTime? LastContentModifiedDateLocal
        {
            get
            {
                return LastContentModifiedDate?.ToLocalTime();
            }
        }

        public int ItemsNumber { get; set; }

        public string ItemsNumberTitle
        {
            get
            {
                // 1000 gives "1000 or more"; 999 gives "999".
                if (ItemsNumber >= MaxCalculatedItemsNumber)
                {
                    return $"{MaxCalculatedItemsNumber} or more";
                }

				return ItemsNumber.ToString();
            }
        }
    }
}
