/*
 * OneDrive storage summary whose derived properties are computed on every read. Available space is
 * quota minus usage. The local modified time converts the stored time. The item count text is
 * capped at a limit.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class O365OneDriveInfo
    {
        public static readonly int MaxCalculatedItemsNumber = 1000;

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string UrlTitle { get; set; }

        [DataMember]
        public double StorageQuotaMB { get; set; }

        [DataMember]
        public double StorageUsageCurrentMB { get; set; }

        /// <summary>
        /// Goes negative when usage exceeds the quota; for example, a 100 quota with 120 used gives
        /// -20.
        /// </summary>
        [DataMember]
        public double StorageAvailableMB { get { return StorageQuotaMB - StorageUsageCurrentMB; } }

        [DataMember]
        public string Owner { get; set; }

        [DataMember]
        public DateTime? LastContentModifiedDate { get; set; }

        [DataMember]
        public DateTime? LastContentModifiedDateLocal { get { return LastContentModifiedDate?.ToLocalTime(); } }

        [DataMember]
        public int ItemsNumber { get; set; }

        [DataMember]
        public string ItemsNumberTitle
        {
            get
            {
                // At or above the cap the text reads "1000 or more", so 1500 gives that text and
                // 999 gives "999".
                return ItemsNumber >= MaxCalculatedItemsNumber ? $"{MaxCalculatedItemsNumber} or more" : ItemsNumber.ToString();
            }
        }
    }
}
