/*
 * Options of the devices report, one value per option, numbered 0 to 42 without gaps. Every member
 * carries an Exclude attribute: 25 carry Exclude(false), each with a Display name, and 18 carry
 * Exclude(true). Display names come from the DataAnnotations Display attribute, so a member
 * without one is named only by its identifier. Because each numeric value names exactly one
 * option, renumbering or reordering would change what a stored number means.
 */
using TalleRex.EnterpriseServer.Base.Common.Attributes;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum DevicesReportParametersTask
    {
        /// <summary>
        /// Values 0 to 8 are Exclude(true) members without a Display name.
        /// </summary>
        [Exclude(true)]
        EMAIL = 0,
        [Exclude(true)]
        ORGANIZATION_ID = 1,
        /// <summary>
        /// ALL (2) and ALL_DEVICES (35) are separate values; matching one never matches the other.
        /// </summary>
        [Exclude(true)]
        ALL = 2,
        [Exclude(true)]
        SUBJECT = 3,
        [Exclude(true)]
        ADDITIONAL_TEXT = 4,
        [Exclude(true)]
        SHOW_DRIVE_INFO = 5,
        [Exclude(true)]
        HIDE_TPM = 6,
        [Exclude(true)]
        GROUP_BY_LOCATION = 7,
        [Exclude(true)]
        NOT_ESCALATE_AFTER_HOURS = 8,
        /// <summary>
        /// Values 9 to 32 form one unbroken Exclude(false) run, each with a Display name.
        /// </summary>
        [Exclude(false)]
        [Display(Name = "Online Devices")]
        ONLINE_DEVICES = 9,
        [Exclude(false)]
        [Display(Name = "Offline Devices")]
        OFFLINE_DEVICES = 10,
        [Exclude(false)]
        [Display(Name = "Orphaned Devices")]
        ORPHANED_DEVICES = 11,
        [Exclude(false)]
        [Display(Name = "Agents not up to Date")]
        AGENTS_NOT_UPTODATE = 12,
        [Exclude(false)]
        [Display(Name = "Low Drive Space")]
        LOW_DRIVE_SPACE = 13,
        [Exclude(false)]
        [Display(Name = "Firewall not Optimal")]
        FIREWALL_NOT_OPTIMAL = 14,
        [Exclude(false)]
        [Display(Name = "Antivirus not Optimal")]
        ANTIVIRUS_NOT_OPTIMAL = 15,
        [Exclude(false)]
        [Display(Name = "Unsigned Drivers")]
        UNSIGNED_DRIVERS = 16,
        /// <summary>
        /// NOT_JOINED_TO_AAD (17) and JOINED_TO_AAD (24) are separate options, not opposite states
        /// of one value, and the Intune pairs (20 and 25, 21 and 26) work the same way.
        /// </summary>
        [Exclude(false)]
        [Display(Name = "Not Joined to AAD")]
        NOT_JOINED_TO_AAD = 17,
        [Exclude(false)]
        [Display(Name = "AAD Joined User not Signed")]
        JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD = 18,
        [Exclude(false)]
        [Display(Name = "OS Version less than")]
        OS_VERSION_LESS_THAN = 19,
        [Exclude(false)]
        [Display(Name = "Not Joined to Intune")]
        NOT_JOINED_TO_INTUNE = 20,
        [Exclude(false)]
        [Display(Name = "Not Compliant in Intune")]
        NOT_COMPLIANT_IN_INTUNE = 21,
        [Exclude(false)]
        [Display(Name = "Device Unknown Locations")]
        DEVICE_UNKNOWN_LOCATIONS = 22,
        [Exclude(false)]
        [Display(Name = "Windows is not Activated")]
        WINDOWS_IS_NOT_ACTIVATED = 23,
        [Exclude(false)]
        [Display(Name = "Joined to AAD")]
        JOINED_TO_AAD = 24,
        [Exclude(false)]
        [Display(Name = "Joined to Intune")]
        JOINED_TO_INTUNE = 25,
        [Exclude(false)]
        [Display(Name = "Compliant in Intune")]
        COMPLIANT_IN_INTUNE = 26,
        [Exclude(false)]
        [Display(Name = "Missing Updates")]
        MISSING_UPDATES = 27,
        [Exclude(false)]
        [Display(Name = "Not Meeting SLA")]
        NOT_MEETING_SLA = 28,
        [Exclude(false)]
        [Display(Name = "OS End of Servicing")]
        OS_END_OF_SERVICING = 29,
        /// <summary>
        /// The three ticket-creating options, 30 to 32, pair by name with NOT_MEETING_SLA (28),
        /// OS_END_OF_SERVICING (29) and WINDOWS_IS_NOT_ACTIVATED (23).
        /// </summary>
        [Exclude(false)]
        [Display(Name = "Create PM Ticket SLA not Met")]
        CREATE_PM_TICKET_SLA_NOT_MET = 30,
        [Exclude(false)]
        [Display(Name = "Create PM Ticket End of Servicing")]
        CREATE_PM_TICKET_END_OF_SERVICING = 31,
        [Exclude(false)]
        [Display(Name = "Create PM Ticket Windows is not Activated")]
        CREATE_PM_TICKET_WINDOWS_IS_NOT_ACTIVATED = 32,
        /// <summary>
        /// WINDOWS11_COMPATIBLE has a Display name yet is Exclude(true); the two attributes are set
        /// independently.
        /// </summary>
        [Exclude(true)]
        [Display(Name = "Windows 11 Compatible")]
        WINDOWS11_COMPATIBLE = 33,
        /// <summary>
        /// UNMANAGED_DEVICES (34) is the only Exclude(false) member after 32, and its Display text
        /// differs from its identifier.
        /// </summary>
        [Exclude(false)]
        [Display(Name = "Agentless Devices")]
        UNMANAGED_DEVICES = 34,
        [Exclude(true)]
        [Display(Name = "All")]
        ALL_DEVICES = 35,
        // The EMS compliance report's further device checks (EmsComplianceReportLogic.UsersMfaReport).
        [Exclude(true)]
        INTUNE_APP_NOT_INSTALLED = 36,
        /// <summary>
        /// Values 36 to 38 have no Display name, so only their identifiers name them.
        /// </summary>
        [Exclude(true)]
        INTUNE_NOT_SYNCED_FOR_AT_LEAST_5_DAYS = 37,
        [Exclude(true)]
        CONDITIONAL_ACCESS_FAIL_DEVICE = 38,
        // Further checks WindowsAgentController.GetDevicesStatusFiltered (.14) can fill; no other value means the same.
        // Not offered as report options (Exclude(true)), so no stored report asks for them.
        [Exclude(true)]
        [Display(Name = "Missing Critical Updates")]
        MISSING_CRITICAL_UPDATES = 39,
        [Exclude(true)]
        [Display(Name = "Missing Important Updates")]
        MISSING_IMPORTANT_UPDATES = 40,
        [Exclude(true)]
        [Display(Name = "Intune Compliance Grace Period")]
        INTUNE_COMPLIANCE_GRACE_PERIOD = 41,
        [Exclude(true)]
        [Display(Name = "Intune Compliance not Evaluated")]
        INTUNE_COMPLIANCE_NOT_EVALUATED = 42,

    }
}
