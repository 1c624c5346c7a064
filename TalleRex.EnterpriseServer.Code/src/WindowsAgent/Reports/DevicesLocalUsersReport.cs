/*
 * Builds an Excel workbook of the local user accounts on Windows agent devices, either for one
 * organization or for every organization of all customers; in the all-customers case it also
 * uploads the workbook and emails it as an attachment. Data is gathered top-down into a tree of
 * customers, organizations, devices, and local users with their matched groups.
 * PrepareReportExcelData flattens that tree into one text row per local user per device, and
 * GenerateReport sorts those rows and renders them through the Exchange server controller's
 * spreadsheet helpers. Each gathering level catches and logs its own exceptions, so a failing
 * customer, organization or device drops out while the rest of the report is still built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Reports
{
    /// <summary>
    /// Report data for one organization: its package owner and its devices. The constructor starts
    /// Devices as an empty list so callers can add to it without a null check.
    /// </summary>
    public class DevicesLocalUsersReportData
    {
        public DevicesLocalUsersReportData()
        {
            Devices = new List<DevicesLocalUsersReportDataDeviceItem>();
        }
        
        public UserInfo PackageOwner { get; set; }

        public Organization Organization { get; set; }

        public List<DevicesLocalUsersReportDataDeviceItem> Devices { get; set; }
    }

    /// <summary>
    /// One device and the local users read from it.
    /// </summary>
    public class DevicesLocalUsersReportDataDeviceItem
    {
        public DevicesLocalUsersReportDataDeviceItem()
        {
            LocalUsers = new List<DevicesLocalUsersReportDataLocalUserItem>();
        }

        public DeviceInfo Device { get; set; }

        public List<DevicesLocalUsersReportDataLocalUserItem> LocalUsers { get; set; }
    }

    /// <summary>
    /// One local user, with the group entries that GetDeviceLocalUsers matched to it.
    /// </summary>
    public class DevicesLocalUsersReportDataLocalUserItem
    {
        public DevicesLocalUsersReportDataLocalUserItem()
        {
            Groups = new List<DeviceLocalGroupWithUser>();
        }

        public DeviceLocalUser LocalUser { get; set; }

        public List<DeviceLocalGroupWithUser> Groups { get; set; }
    }

    /// <summary>
    /// One flattened spreadsheet row per local user per device, with every value already turned
    /// into text. The three customer and organization fields appear as columns only in the admin
    /// report.
    /// </summary>
    public class DevicesLocalUsersReportDataExcel
    {
        public string CustomerUsername { get; set; }

        public string CustomerName { get; set; }

        public string OrganizationName { get; set; }

        public string DeviceName { get; set; }

        public string Username { get; set; }

        public string Domain { get; set; }

        public string FullName { get; set; }

        public string Description { get; set; }

        public string UserMustChangePasswordAtNextLogon { get; set; }

        public string UserCannotChangePassword { get; set; }

        public string PasswordNeverExpires { get; set; }

        public string AccountIsDisabled { get; set; }

        public string AccountIsLockedOut { get; set; }

        public string LastLoginDate { get; set; }

        public string LastPasswordSetDate { get; set; }

        public string Status { get; set; }

        public string MemberOfGroups { get; set; }
    }

    /// <summary>
    /// The controllers are held as Defer wrappers and are read through .Value only when a method
    /// uses them.
    /// </summary>
    public class DevicesLocalUsersReportLogic : IDevicesLocalUsersReportLogic
    {
        private const string ReportName = "DevicesLocalUsersReport.xlsx";
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly Defer<TalleRex.EnterpriseServer.Code.Reports.IReportBlobService> _reportBlobService;

        public DevicesLocalUsersReportLogic(ITaskManager taskManager, Defer<IOrganizationController> organizationController, Defer<IWindowsAgentController> windowsAgentController, Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController, Defer<IUserController> userController, Defer<IMailHelper> mailHelper, Defer<TalleRex.EnterpriseServer.Code.Reports.IReportBlobService> reportBlobService)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _windowsAgentController = windowsAgentController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _userController = userController;
            _mailHelper = mailHelper;
            _reportBlobService = reportBlobService;
        }

        /// <summary>
        /// Builds the report across all customers, uploads it and mails it as an attachment to
        /// emailToNotify. Any exception is logged rather than rethrown, so the caller never sees a
        /// failure.
        /// </summary>
        public async Task GenerateAllDevicesLocalUsersReportAndSendEmail(string emailToNotify)
        {
            try
            {
                //checKs
                if (string.IsNullOrWhiteSpace(emailToNotify))
                {
                    // With no recipient, nothing is generated at all, not even the upload.
                    _taskManager.WriteWarning("Email to notify is empty. No letter will be sent for admin.");
                    return;
                }

                // User 1 is passed both to the upload and to SendMessageWithAttachedReport.
                var user = _userController.Value.GetUser(1);
                var reportData = GetAllDevicesReportItems();
                //generate report
                var report = GenerateReport(reportData, true);

                // The upload's result is not checked. It is awaited before the message is built,
                // so the email is sent only after the upload attempt finishes.
                await TalleRex.EnterpriseServer.Code.Reports.ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value, user.UserId, report, "devices-local-users", "devices-local-users");

                var templateHashTable = new DevicesLocalUsersLetter()
                    .GetTemplateHashtable(_userController.Value, _organizationController.Value);
                // create email message
                var attachments = new List<global::System.Net.Mail.Attachment>();
                _mailHelper.Value.AddExcelAttachment(attachments, ReportName, report);
                _mailHelper.Value.SendMessageWithAttachedReport(user,"DevicesLocalUsersLetter",emailToNotify,attachments,templateHashTable);
               
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on generating all devices local users report and sending email to:'" + (emailToNotify ?? string.Empty) + "'.");
            }
        }

        /// <summary>
        /// Builds the non-admin report for one organization, without the customer and organization
        /// columns. It returns null when the organization does not exist or anything throws, so
        /// callers must handle a null byte array.
        /// </summary>
        public  byte[] GenerateDevicesLocalUsersReportExcel(int orgId)
        {
            
            byte[] result;
            try
            {
                var org = _organizationController.Value.GetOrganization(orgId);
                if (org == null)
                {
                    _taskManager.WriteWarning($"Organization doesn't exist. Id:'{orgId}'.");
                    return null;
                }
                // The owner is still needed here: PrepareReportExcelData reads its user name and
                // names even though this report does not show them, and an exception there drops
                // this organization's rows.
                var packageOwner = _packageController.Value.GetPackageOwner(org.PackageId);

                var orgItem = new DevicesLocalUsersReportData
                {
                    PackageOwner = packageOwner,
                    Organization = org,
                    Devices = GetDevicesReportItemsForOrganization(orgId)
                };

                result = GenerateReport(new List<DevicesLocalUsersReportData> { orgItem }, false);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on generating devices local users report for org Id: '{orgId}'.");
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Treats each user returned by GetUsers(1, true, false, false) as a customer and adds one
        /// DevicesLocalUsersReportData for each organization returned for that customer, with the
        /// customer as package owner.
        /// </summary>
        private List<DevicesLocalUsersReportData> GetAllDevicesReportItems()
        {
            var result = new List<DevicesLocalUsersReportData>();

            // get "Customers"
            var customers = _userController.Value.GetUsers(1, true, false, false);
            _taskManager.Write($"Customers Count: {customers.Count}");
            foreach (var customer in customers)
            {
                _taskManager.Write("Start for Customer: '" + customer.UserName + "'");
                // A failure for one customer is logged and the loop moves on, keeping any
                // organizations already added for that customer.
                try
                {
                    //get "Organizations"
                    var customerOrganizations = _organizationController.Value.GetAllOrganizationsByUserId(customer.UserId);
                    _taskManager.Write($"Organizations Count: {customerOrganizations.Count()}.");
                    foreach (var customerOrganization in customerOrganizations)
                    {
                        // Called once per organization, so a long run can be interrupted between
                        // organizations.
                        _taskManager.InterruptionPoint();
                        var orgItem = new DevicesLocalUsersReportData
                        {
                            PackageOwner = customer,
                            Organization = customerOrganization,
                            Devices = GetDevicesReportItemsForOrganization(customerOrganization.Id)
                        };

                        result.Add(orgItem);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                _taskManager.Write("End for Customer:'" + customer.UserName + "'");
            }
            return result;
        }

        /// <summary>
        /// Reads all devices of the organization in one page and pairs each device with its local
        /// users. On an exception it returns the devices gathered so far.
        /// </summary>
        private List<DevicesLocalUsersReportDataDeviceItem> GetDevicesReportItemsForOrganization(int orgId)
        {
            var result = new List<DevicesLocalUsersReportDataDeviceItem>();
            try
            {
                _taskManager.Write($"Get Report Items for org Id:'{orgId}'.");

                // Start 0 with size int.MaxValue requests every device in a single page, and empty
                // strings are passed for the three string arguments.
                var devices = _windowsAgentController.Value.GetDevicesPaged(orgId, string.Empty, string.Empty, string.Empty,
                    0, int.MaxValue, false).Items;
                _taskManager.Write($"Devices Count: {devices.Length}.");

                // Group memberships are fetched once for the whole organization and shared by all
                // of its devices; a null result is treated as no memberships. The later matching
                // therefore uses only the user's SID or name, not the device.
                var localUsersGroups = _windowsAgentController.Value.GetDeviceLocalGroupsForUserByItemId(orgId) ?? new List<DeviceLocalGroupWithUser>();

                foreach (var deviceInfo in devices)
                {
                    result.Add(new DevicesLocalUsersReportDataDeviceItem
                    {
                        Device = deviceInfo,
                        LocalUsers = GetDeviceLocalUsers(orgId, deviceInfo, localUsersGroups)
                    }
                    );
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on 'GetReportItemsForOrganization'. Org Id:'{orgId}'.");
            }
            return result;
        }

        /// <summary>
        /// Returns one item per local user on device d, each holding the organization-wide group
        /// entries that match that user. If a call fails, the users added so far are kept and the
        /// error is logged.
        /// </summary>
        private List<DevicesLocalUsersReportDataLocalUserItem> GetDeviceLocalUsers(int orgId, DeviceInfo d, List<DeviceLocalGroupWithUser> localUsersGroups)
        {
            var result = new List<DevicesLocalUsersReportDataLocalUserItem>();
            try
            {
                var deviceLocalUsers = _windowsAgentController.Value.GetDeviceLocalUsers(d.ID, string.Empty, string.Empty, string.Empty,
                    0, int.MaxValue).Items;
                foreach (var l in deviceLocalUsers)
                {
                    // A group entry that has a SID matches by SID; one without a SID matches by
                    // user name. Both comparisons ignore case: an entry with an empty SID and
                    // UserName "admin" matches a local user named "Admin", whatever that user's
                    // SID is.
                    var groups = localUsersGroups.Where(x =>
                        string.IsNullOrEmpty(x.UserSID)
                            ? string.Equals(x.UserName, l.Name ?? string.Empty, StringComparison.InvariantCultureIgnoreCase)
                            : string.Equals(x.UserSID, l.SID ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
                        .ToList();

                    result.Add(new DevicesLocalUsersReportDataLocalUserItem
                    {
                        LocalUser = l,
                        Groups = groups
                    });
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on get local users information for device id: '{d.ID}'. Org Id:'{orgId}'.");
            }
            return result;
        }

        /// <summary>
        /// Renders the flattened rows to an xlsx byte array: one header row, then one row per local
        /// user, sorted by customer username, organization name, device name and username. When
        /// isAdminReport is true, the three customer and organization columns are placed in front
        /// of the others.
        /// </summary>
        private byte[] GenerateReport(List<DevicesLocalUsersReportData> reportData, bool isAdminReport)
        {
            // get data
            var finalData = PrepareReportExcelData(reportData).OrderBy(c => c.CustomerUsername)
                .ThenBy(c => c.OrganizationName).ThenBy(c => c.DeviceName).ThenBy(c => c.Username).ToList();
            //report template
            const string sheetName = "Devices Local Users";

            // create excel file
            var graphicsSimple = _exchangeServerController.Value.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
            var boldFont = _exchangeServerController.Value.GetSimpleFont();

            // Left as an empty list in the non-admin case, so the header and row arrays can always
            // be built with Concat.
            var adminCols = new List<string>();
            if (isAdminReport)
            {
                adminCols = new List<string> { "Customer", "Customer Name", "Organization Name" };
            }

            var cols = new List<string> { "Device Name", "Username", "Domain", "Full Name", "Description", "User must Change Password at Next Logon", "User cannot Change Password", "Password Never Expires", "Account is Disabled", "Account is Locked Out", "Last Login Date", "Last Password Set Date", "Status", "Member of Groups" };

            // Rows are numbered from 1: the header takes row 1 and data rows follow from row 2,
            // with the post-increment advancing the index after each call.
            uint currentRowIndex = 1;
            // The header's colWidth is the width list that each data row's widths are merged into,
            // and it is the list finally passed to GenerateExcelReportGeneral.
            var headerRow = _exchangeServerController.Value.SingleRow(graphicsSimple, boldFont, out var colWidth, currentRowIndex++, adminCols.Concat(cols).ToArray());
            var rows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();

            foreach (var c in finalData)
            {
                var adminInfoValues = new List<string>();
                if (isAdminReport)
                {
                    adminInfoValues = new List<string> { c.CustomerUsername, c.CustomerName, c.OrganizationName };
                }

                var data = new List<string> { c.DeviceName, 
                    c.Username, 
                    c.Domain, 
                    c.FullName, 
                    c.Description, 
                    c.UserMustChangePasswordAtNextLogon, 
                    c.UserCannotChangePassword, 
                    c.PasswordNeverExpires, 
                    c.AccountIsDisabled, 
                    c.AccountIsLockedOut, 
                    c.LastLoginDate, 
                    c.LastPasswordSetDate,
                    c.Status,
                    c.MemberOfGroups  
                };
                // Data rows use the multi-line cell variant, unlike the header row.
                var row1 = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphicsSimple, boldFont, out var colWidth1, currentRowIndex++, adminInfoValues.Concat(data).ToArray());
                // The two indices differ by three, the number of admin columns, so counting from
                // zero both point at the Description column in their own layout. That row's entry
                // is replaced by the header entry one position to the right before the merge.
                if (isAdminReport)
                {
                    colWidth1[7] = colWidth[8];
                }
                else
                {
                    colWidth1[4] = colWidth[5];
                }
                _exchangeServerController.Value.MergeColumnInfo(colWidth, colWidth1);
                rows.Add(row1);
            }
            return _exchangeServerController.Value.GenerateExcelReportGeneral(sheetName, headerRow, rows.ToArray(), colWidth);
        }

        /// <summary>
        /// Flattens the tree into one DevicesLocalUsersReportDataExcel per local user per device.
        /// Organizations without devices and devices without local users add no rows, and an
        /// exception in one organization stops only that organization's remaining rows.
        /// </summary>
        private List<DevicesLocalUsersReportDataExcel> PrepareReportExcelData(List<DevicesLocalUsersReportData> reportData)
        {
            var result = new List<DevicesLocalUsersReportDataExcel>();
            if (reportData == null || reportData.Count == 0)
            {
                return result;
            }
            
            foreach (var organizationReportItem  in reportData)
            {
                try
                {
                    if (organizationReportItem.Devices == null || !organizationReportItem.Devices.Any())
                    {
                        continue;
                    }

                    var customerUsername = organizationReportItem.PackageOwner.UserName;
                    // Null name parts become empty, so the single space always stays; for example,
                    // FirstName "Ann" with no LastName gives "Ann ".
                    var customerName = (organizationReportItem.PackageOwner.FirstName ?? string.Empty) + " " + (organizationReportItem.PackageOwner.LastName ?? string.Empty);

                    // The display name is looked up once per organization, not once per row.
                    var organizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(organizationReportItem.Organization.Id);

                    foreach (var device in organizationReportItem.Devices)
                    {
                        if (device.LocalUsers == null || !device.LocalUsers.Any())
                        {
                            continue;
                        }

                        foreach (var reportItem in device.LocalUsers)
                        {
                            // The password columns come from renamed or inverted flags:
                            // PasswordExpired fills must-change-at-next-logon, while
                            // PasswordChangeable and PasswordExpires are negated, so
                            // PasswordExpires false shows "Yes" under Password Never Expires.
                            // Group names are sorted and joined with ", ", for example
                            // "Administrators, Users".
                            result.Add(new DevicesLocalUsersReportDataExcel { 
                                CustomerUsername = customerUsername,
                                CustomerName = customerName,
                                OrganizationName = organizationName,
                                DeviceName = device.Device.Name,
                                Username = reportItem.LocalUser.Name ?? string.Empty,
                                Domain = reportItem.LocalUser.Domain ?? string.Empty,
                                FullName = reportItem.LocalUser.FullName ?? string.Empty,
                                Description = reportItem.LocalUser.Description ?? string.Empty,
                                UserMustChangePasswordAtNextLogon = FormatBoolToYesNoString(reportItem.LocalUser.PasswordExpired),
                                UserCannotChangePassword = FormatBoolToYesNoString(!reportItem.LocalUser.PasswordChangeable),
                                PasswordNeverExpires = FormatBoolToYesNoString(!reportItem.LocalUser.PasswordExpires),
                                AccountIsDisabled = FormatBoolToYesNoString(reportItem.LocalUser.Disabled),
                                AccountIsLockedOut = FormatBoolToYesNoString(reportItem.LocalUser.Lockout),
                                LastLoginDate = FormatDateToString(reportItem.LocalUser.LastLoginLocalTime),
                                LastPasswordSetDate= FormatDateToString(reportItem.LocalUser.LastPasswordSetLocalTime),
                                Status = reportItem.LocalUser.Status ?? string.Empty,
                                MemberOfGroups =reportItem.Groups !=null && reportItem.Groups.Any() ? string.Join(", ", reportItem.Groups.OrderBy(x => x.Name).Select(x => x.Name).ToArray()) : string.Empty 
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on PrepareReportExcelData for org id: '{organizationReportItem.Organization.Id}'.");
                }
                
            }
            return result;
        }
        
        private string FormatBoolToYesNoString(bool value) => value ? "Yes" : "No";

        /// <summary>
        /// A null date becomes an empty cell; any other date uses DateTime's default ToString
        /// formatting for the current culture.
        /// </summary>
        private string FormatDateToString(DateTime? value) => value == null ? string.Empty : value.ToString();

    }
}
