/*
 * Serializable summary of a OneDrive site's storage, owner, last change and item count. It derives
 * free space, a local-time date and a capped item-count label.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Serializable]
    public class O365OneDriveInfo
    {
        public static readonly int MaxCalculatedItemsNumber = 1000;


        public string Url { get; set; }

        public string UrlTitle { get; set; }

        // Storage Quota in MB
        public double StorageQuotaMB { get; set; }

        // Storage usage in MB
        public double StorageUsageCurrentMB { get; set; }

        public string Owner { get; set; }

        public DateTime? LastContentModifiedDate { get; set; }



        /// <summary>
        /// Can go negative: a quota of 1024 with usage of 1500.5 gives -476.5.
        /// </summary>
        public double StorageAvailableMB => StorageQuotaMB - StorageUsageCurrentMB;

        /// <summary>
        /// ToLocalTime uses the server's time zone and treats a value of Unspecified kind as UTC.
        /// Null stays null.
        /// </summary>
        public DateTime? LastContentModifiedDateLocal => this.LastContentModifiedDate?.ToLocalTime();

        public int ItemsNumber { get; set; }

        public string ItemsNumberTitle
        {
            get
            {
                // At or above the cap the label is fixed: 999 gives "999", while 1000 or 2500 give
                // "1000 or more".
                if (ItemsNumber >= O365OneDriveInfo.MaxCalculatedItemsNumber)
                {
                    return $"{O365OneDriveInfo.MaxCalculatedItemsNumber} or more";
                }

                return ItemsNumber.ToString();
            }
        }
    }
}
