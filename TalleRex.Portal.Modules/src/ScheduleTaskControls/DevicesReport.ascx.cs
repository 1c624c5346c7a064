/*
 * Edits the settings of a scheduled device report. SetParameters copies each stored parameter into
 * its text box or check box, and GetParameters reads the same controls back under the same keys.
 * Both methods take those keys from the readonly key fields they share. Page_Load blanks the
 * organisation box only on the first request, so on that request any value written to the box
 * before Page_Load runs is replaced with an empty string.
 */
using System;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class DevicesReport : UserControls.ScheduleTaskView.EmptyView
	{
		/// <summary>
		/// Each key string equals its field name; EMAIL, ORGANIZATION_ID, SUBJECT, ADDITIONAL_TEXT
		/// and OS_VERSION_LESS_THAN are bound to text boxes, and every other key is bound to a
		/// check box.
		/// </summary>
		readonly string EMAIL = "EMAIL";
		readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
		readonly string ALL = "ALL";
		readonly string ONLINE_DEVICES = "ONLINE_DEVICES";
		readonly string OFFLINE_DEVICES = "OFFLINE_DEVICES";
		readonly string ORPHANED_DEVICES = "ORPHANED_DEVICES";
		readonly string AGENTS_NOT_UPTODATE = "AGENTS_NOT_UPTODATE";
		readonly string LOW_DRIVE_SPACE = "LOW_DRIVE_SPACE";
		readonly string FIREWALL_NOT_OPTIMAL = "FIREWALL_NOT_OPTIMAL";
		readonly string ANTIVIRUS_NOT_OPTIMAL = "ANTIVIRUS_NOT_OPTIMAL";
		readonly string UNSIGNED_DRIVERS = "UNSIGNED_DRIVERS";
		readonly string MISSING_UPDATES = "MISSING_UPDATES";
		readonly string SHOW_DRIVE_INFO = "SHOW_DRIVE_INFO";
		readonly string SUBJECT = "SUBJECT";
		readonly string ADDITIONAL_TEXT = "ADDITIONAL_TEXT";
		readonly string NOT_JOINED_TO_AAD = "NOT_JOINED_TO_AAD";
		readonly string JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD = "JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD";
		readonly string OS_VERSION_LESS_THAN = "OS_VERSION_LESS_THAN";
		readonly string NOT_JOINED_TO_INTUNE = "NOT_JOINED_TO_INTUNE";
		readonly string NOT_COMPLIANT_IN_INTUNE = "NOT_COMPLIANT_IN_INTUNE";
		readonly string DEVICE_UNKNOWN_LOCATIONS = "DEVICE_UNKNOWN_LOCATIONS";
		readonly string WINDOWS_IS_NOT_ACTIVATED = "WINDOWS_IS_NOT_ACTIVATED";

		/// <summary>
		/// Clears the organisation text box on the initial load only; GetParameters saves this text box, so
		/// ORGANIZATION_ID is saved as whatever it holds at that point.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			// On a postback the text box keeps the value posted by the browser instead of being
			// blanked.
			if (!Page.IsPostBack)
				txtOrganizationId.Text = "";
		}

		/// <summary>
		/// Each control is filled from the stored parameter with the same key that GetParameters
		/// writes, so a key renamed in one place must be renamed in the other.
		/// </summary>
		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);
			SetParameter(txtEmail, EMAIL);
			// The organisation id lives only in a text box, so any stored or typed text passes
			// through unchanged, with no list of organisations to check it against.
			SetParameter(txtOrganizationId, ORGANIZATION_ID);
			SetParameter(chkAll, ALL);
			SetParameter(chkOnlineDevices, ONLINE_DEVICES);
			SetParameter(chkOfflineDevices, OFFLINE_DEVICES);
			SetParameter(chkOrphanedDevices, ORPHANED_DEVICES);
			SetParameter(chkAgentsNotUpToDate, AGENTS_NOT_UPTODATE);
			SetParameter(chkLowDriveSpace, LOW_DRIVE_SPACE);
			SetParameter(chkFirewallNotOptimal, FIREWALL_NOT_OPTIMAL);
			SetParameter(chkAntiVirusNotOptimal, ANTIVIRUS_NOT_OPTIMAL);
			SetParameter(chkUnsignedDrivers, UNSIGNED_DRIVERS);
			SetParameter(chkMissingUpdates, MISSING_UPDATES);
			SetParameter(chkShowDriveInfo, SHOW_DRIVE_INFO);
			SetParameter(txtSubject, SUBJECT);
			SetParameter(txtAdditionalText, ADDITIONAL_TEXT);
			SetParameter(chkNotJoinedToAzureAd, NOT_JOINED_TO_AAD);
			SetParameter(chkJoinedToAzureAdButUserNotSignedToAzureAd, JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD);
			// The OS version limit is free text; it is copied as stored, with no parsing or format
			// check here.
			SetParameter(txtOsVersionLessThan, OS_VERSION_LESS_THAN);
			SetParameter(chkNotJoinedToIntune, NOT_JOINED_TO_INTUNE);
			SetParameter(chkNotCompliantInIntune, NOT_COMPLIANT_IN_INTUNE);
			SetParameter(chkDeviceUnknownLocations, DEVICE_UNKNOWN_LOCATIONS);
			SetParameter(chkWindowsIsNotActivated, WINDOWS_IS_NOT_ACTIVATED);
		}

		/// <summary>
		/// Every filter is saved on each call, including unchecked ones, so the job always receives
		/// the full set of keys.
		/// </summary>
		public override ScheduleTaskParameterInfo[] GetParameters()
		{

			// Email addresses are saved as one string, exactly as typed; no splitting or
			// validation is done here.
			var email = GetParameter(txtEmail,  EMAIL);
			// ORGANIZATION_ID is read from the same text box that SetParameters fills, so a loaded
			// value left untouched on a postback is saved back unchanged.
			var organizationId = GetParameter(txtOrganizationId, ORGANIZATION_ID);
			var all = GetParameter(chkAll, ALL);
			var onlineDevices = GetParameter(chkOnlineDevices, ONLINE_DEVICES);
			var offlineDevices = GetParameter(chkOfflineDevices, OFFLINE_DEVICES);
			var orphanedDevices = GetParameter(chkOrphanedDevices, ORPHANED_DEVICES);
			var agentsNotUpToDate = GetParameter(chkAgentsNotUpToDate, AGENTS_NOT_UPTODATE);
			var lowDriveSpace = GetParameter(chkLowDriveSpace, LOW_DRIVE_SPACE);
			var firewallNotOptimal = GetParameter(chkFirewallNotOptimal, FIREWALL_NOT_OPTIMAL);
			var antivirusNotOptimal = GetParameter(chkAntiVirusNotOptimal, ANTIVIRUS_NOT_OPTIMAL);
			var unsignedDrivers = GetParameter(chkUnsignedDrivers, UNSIGNED_DRIVERS);
			var missingUpdates = GetParameter(chkMissingUpdates, MISSING_UPDATES);
			var showDriveInfo = GetParameter(chkShowDriveInfo, SHOW_DRIVE_INFO);
			// DEVICE_UNKNOWN_LOCATIONS is read here but placed sixth in the returned array, right
			// after OFFLINE_DEVICES.
			var deviceUnknownLocations = GetParameter(chkDeviceUnknownLocations, DEVICE_UNKNOWN_LOCATIONS);
			var subject = GetParameter(txtSubject, SUBJECT);
			var additionalText = GetParameter(txtAdditionalText, ADDITIONAL_TEXT);
			var getNotJoinedToAzureAd = GetParameter(chkNotJoinedToAzureAd, NOT_JOINED_TO_AAD);
			var joinedToAzureAdButUserNotSigned = GetParameter(chkJoinedToAzureAdButUserNotSignedToAzureAd, JOINED_TO_AAD_BUT_USER_NOT_SIGNED_TO_AAD);
			var osVersionLessThan = GetParameter(txtOsVersionLessThan, OS_VERSION_LESS_THAN);
			var notJoinedToIntune = GetParameter(chkNotJoinedToIntune, NOT_JOINED_TO_INTUNE);
			var notCompliantInIntune = GetParameter(chkNotCompliantInIntune, NOT_COMPLIANT_IN_INTUNE);
			// Twenty-two parameters in total, one for each key field, and each control is read
			// exactly once.
			var windowsIsNotActivated = GetParameter(chkWindowsIsNotActivated, WINDOWS_IS_NOT_ACTIVATED);

			// Order here differs from the read order; the parameters are matched by id, not
			// position.
			return new[] { email, organizationId, all, onlineDevices, offlineDevices, deviceUnknownLocations, orphanedDevices
				, agentsNotUpToDate, lowDriveSpace, firewallNotOptimal, antivirusNotOptimal, missingUpdates, unsignedDrivers, showDriveInfo, subject, additionalText
				, getNotJoinedToAzureAd, joinedToAzureAdButUserNotSigned, osVersionLessThan, notJoinedToIntune, notCompliantInIntune, windowsIsNotActivated
			};
		}
	}
}
