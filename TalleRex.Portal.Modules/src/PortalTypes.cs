/*
 * Contracts for the portal's edit and settings controls, and the enums that number their actions
 * and statuses. Most edit interfaces pair BindItem with SaveItem over one item type, and settings
 * editors pair BindSettings with SaveSettings over one settings type. Action enums mostly keep
 * None at 0 and number real actions from 1, while the device status enums start at 1 and name no
 * 0.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Database;
using TalleRex.Providers.FTP;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Mail;
using TalleRex.Providers.OS;
using TalleRex.Providers.Virtualization;

using TalleRex.Providers;
using TalleRex.Portal;

namespace TalleRex.Portal
{
    /// <summary>
    /// Numbering differs from TalleRex.Portal.RDS.ControlType, where DropDownList is 2 and TextBox
    /// is 3. Values must not be converted between the two enums by number. The default value 0 has
    /// no name here.
    /// </summary>
    public enum ControlType
    {
        DropDownList = 1,
        TextBox = 2,
        CheckBox = 3,
        BSDropDownList = 4
	}

	public interface IDatabaseEditDatabaseControl
	{
		void BindItem(SqlDatabase item);
		void SaveItem(SqlDatabase item);
	}

	public interface IDatabaseEditUserControl
	{
		/// <summary>
		/// InitControl is the one member of these edit contracts that takes a group name rather
		/// than an item.
		/// </summary>
		void InitControl(string groupName);
		void BindItem(SqlUser item);
		void SaveItem(SqlUser item);
	}

	public interface IFtpAccountEditControl
	{
		void BindItem(FtpAccount item);
		void SaveItem(FtpAccount item);
	}

	public interface IHostingServiceProviderSettings
	{
		void BindSettings(StringDictionary settings);
		void SaveSettings(StringDictionary settings);
	}

	public interface IMailEditAccountControl
	{
		void BindItem(MailAccount item);
		void SaveItem(MailAccount item);
	}

	public interface IMailEditDomainControl
	{
		void BindItem(MailDomain item);
		void SaveItem(MailDomain item);
	}

	public interface IMailEditForwardingControl
	{
		void BindItem(MailAlias item);
		void SaveItem(MailAlias item);
	}

	public interface IMailEditGroupControl
	{
		void BindItem(MailGroup item);
		void SaveItem(MailGroup item);
	}

	public interface IMailEditListControl
	{
		void BindItem(MailList item);
		void SaveItem(MailList item);
	}

	public interface IMessageBoxControl
	{
		/// <summary>
		/// additionalParameters is a params array, so callers may add any number of strings or
		/// none.
		/// </summary>
		void RenderMessage(MessageBoxType messageType, string message, string description, Exception ex, params string[] additionalParameters);
	}

	public interface IPackageSettingsEditorControl
	{
		void BindSettings(PackageSettings settings);
		void SaveSettings(PackageSettings settings);
	}

	public interface IQuotaEditor
	{
		int QuotaId { get; set; }
		int QuotaTypeId { get; set; }
		int QuotaValue { get; set; }
		int QuotaMinValue { get; set; }
		int QuotaMaxValue { get; set; }
		int ParentQuotaValue { get; set; }
		bool QuotaReadOnly { get; set; }
		/// <summary>
		/// ValueChanged is a plain EventHandler carrying no new value, so a handler reads
		/// QuotaValue itself.
		/// </summary>
		event EventHandler ValueChanged;
	}

	public interface IStatsEditInstallationControl
	{
		void BindItem(TalleRex.Providers.Statistics.StatsSite item);
		void SaveItem(TalleRex.Providers.Statistics.StatsSite item);
	}

	public interface IUserSettingsEditorControl
	{
		void BindSettings(UserSettings settings);
		void SaveSettings(UserSettings settings);
	}

	public interface IVirtualMachineSettingsControl
	{
		VirtualMachineSettingsMode Mode { get; set; }
		void BindItem(VirtualMachine item);
		/// <summary>
		/// SaveItem takes the machine by ref, so an implementation may hand back a different
		/// object, not only change the one passed.
		/// </summary>
		void SaveItem(ref VirtualMachine item);
	}

	public interface IWebInstallerSettings
	{
		/// <summary>
		/// GetSettings returns nothing, so whatever it gathers is written into the InstallationInfo
		/// passed in.
		/// </summary>
		void GetSettings(InstallationInfo inst);
	}

    /// <summary>
    /// A separate type from TalleRex.WebPortal.Models.MessageBoxType; here Information is the
    /// default 0.
    /// </summary>
    public enum MessageBoxType
    {
        Information,
        Warning,
        Error,
        Success
    }

    public enum VirtualMachineSettingsMode
    {
        Display,
        Edit,
        Summary
    }

    /// <summary>
    /// None takes 0 by position, and the explicit numbers start right after it at 1.
    /// </summary>
    public enum WebsiteActionTypes
    {
        None,
        Stop = 1,
        Start = 2,
        RestartAppPool = 3
    }

    public enum MailAccountActionTypes
	{
        None,
        Disable = 1,
        Enable = 2,
        SetEmailSecurity = 3,
        UnsetEmailSecurity = 4
    }

    public enum DomainActionTypes
	{
        None,
        EnableDns = 1,
        DisableDns = 2,
        CreateInstantAlias = 3,
        DeleteInstantAlias = 4,
        EnableEmailSecurity = 5,
        DisableEmailSecurity = 6
    }

    public enum DistributionListActionsActionTypes
    {
        None,
        Journaling = 1,
        Location = 2
    }

    /// <summary>
    /// Starts at 1, so the default 0 is no named status; the same holds for DeviceSpaceStatus.
    /// </summary>
    public enum DeviceConnectStatus
    {
        Online = 1,
        Offline = 2,
        Orphaned = 3
    }

    public enum DeviceSpaceStatus
    {
        Ok = 1,
        LowSpace = 2,
        NoInfo = 3
    }

    public enum DeviceActionTypes
	{
        None,
        /// <summary>
        /// Numbering skips 1: RepairSettings is 2 and DeleteDevice 6.
        /// </summary>
        RepairSettings = 2,
        RebootDevice = 3,
        InstallUpdates = 4,
        UpdateAgent = 5,
        DeleteDevice = 6,
		/// <summary>
		/// Unmap and Remap take 7 and 8 by implicit numbering, so the explicit 9 that follows
		/// leaves no gap.
		/// </summary>
		Unmap,
		Remap,
        ReinstallScreenConnectClient = 9,
		/// <summary>
		/// SendLogs, SetLocation and ResetAipSettings are 10, 11 and 12, counted on from 9; adding
		/// a member above them shifts these values.
		/// </summary>
		SendLogs,
		SetLocation,
        ResetAipSettings
    }

    /// <summary>
    /// Actions run from 1 to 28 with no gaps, None taking 0.
    /// </summary>
    public enum UserActionTypes
	{
        None,
        Disable = 1,
        Enable = 2,
        SetServiceLevel = 3,
        SetVIP = 4,
        UnsetVIP = 5,
        SetMailboxPlan = 6,
        SendBySms = 7,
        SendByEmail = 8,
        Journaling = 9,
        SyncO365 = 10,
        DeSyncO365 = 11,
        AssignO365License = 12,
        SetLocation = 13,
        AddMailboxRule = 14,
        CreatePersonalFolder = 15,
        RemovePersonalFolder = 16,
        SetEmailSecurity = 17,
        UnsetEmailSecurity = 18,
        CancelPendingPasswordResetRequest = 19,
        ConvertMailbox = 20,
        SetDisclaimers = 21,
        UnsetDisclaimers = 22,
        ChangeO365UsersLicenses = 23,
        ChangeO365UsersServicePlans = 24,
        SendInstructions = 25,
        SetUpnDefaultDomain = 26,
        EnableDailyJournalEmail = 27,
        DisableDailyJournalEmail = 28,
        Select = None // the drop-down's placeholder, which performs nothing (UserActions)
    }
}
