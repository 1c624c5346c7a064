/*
 * Lists devices report task parameters, each tagged with an Exclude attribute. The six members
 * from EMAIL through SHOW_DRIVE_INFO carry Exclude(true), and every member from ONLINE_DEVICES on
 * carries Exclude(false). Members are numbered implicitly from 0, so inserting one shifts the
 * number of every member after it.
 */
using TalleRex.CoreEnterpriseServer.Base.Common.Attributes;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum DevicesReportParametersTask
    {
        [Exclude(true)]
        EMAIL,

        [Exclude(true)]
        ORGANIZATION_ID,

        [Exclude(true)]
        ALL,

        [Exclude(true)]
        SUBJECT,

        [Exclude(true)]
        ADDITIONAL_TEXT,

        [Exclude(true)]
        SHOW_DRIVE_INFO,

        /// <summary>
        /// Every member from here to the end is marked Exclude(false).
        /// </summary>
        [Exclude(false)]
        ONLINE_DEVICES,

        [Exclude(false)]
        OFFLINE_DEVICES,

        [Exclude(false)]
        ORPHANED_DEVICES,

        [Exclude(false)]
        AGENTS_NOT_UPTODATE,

        [Exclude(false)]
        LOW_DRIVE_SPACE,

        [Exclude(false)]
        FIREWALL_NOT_OPTIMAL,

        [Exclude(false)]
        ANTIVIRUS_NOT_OPTIMAL,

        [Exclude(false)]
        MISSING_UPDATES,

        [Exclude(false)]
        UNSIGNED_DRIVERS,

        [Exclude(false)]
        NOT_JOINED_TO_AAD,

        [Exclude(false)]
        JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD,

        [Exclude(false)]
        OS_VERSION_LESS_THAN,

        [Exclude(false)]
        NOT_JOINED_TO_INTUNE,

        [Exclude(false)]
        NOT_COMPLIANT_IN_INTUNE,

        [Exclude(false)]
        DEVICE_UNKNOWN_LOCATIONS,

        [Exclude(false)]
        WINDOWS_IS_NOT_ACTIVATED
    }
}
