/*
 * Scans the shared and personal cloud folders of one or all organizations in a package, then mails
 * spreadsheet reports of what it finds. A hit is a name with a disallowed character, a misplaced
 * dot, or an encoded URL longer than 250 characters. DoWork reads the task parameters and lists
 * each selected organization's folders through GetOrganizationFolders. It walks every folder's
 * tree with GetInvalidCloudFiles and collects the hits into one CloudFilesReport per organization.
 * Per-organization reports go to each organization's own recipient on background tasks, which are
 * all awaited before the optional combined report goes to the task's EMAIL address. Both paths
 * build the message through SendMessage and a named mail template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.ExchangeServer;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Common.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Runs as a scheduled task whose parameters, package and log all come from the task manager's
    /// TopTask.
    /// </summary>
    public class CloudFilesCheckupReportTask : SchedulerTask
    {
        /// <summary>
        /// Parameter keys read from the task; an organization id of 0, or a value that does not
        /// parse, means every organization in the package.
        /// </summary>
        private readonly string OrganizationItemId = "ORGANIZATION_ITEM_ID";

        private static readonly string EMAIL = "EMAIL";

        private readonly string SendGlobalReport = "SEND_GLOBAL_REPORT";

        /// <summary>
        /// The dependencies are all Lazy, so each one is only resolved the first time its Value is
        /// read during DoWork.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;

        /// <summary>
        /// Substrings that mark a name as invalid; HasInvalidChar matches any of them anywhere in
        /// the name.
        /// </summary>
        private readonly string[] INVALID_CHARS = { "~", "\"", "#", "%", "&", "*", ":", "<", ">", "?", "/", "\\", "{", "|", "}" };

        /// <summary>
        /// The limit applies to the percent-encoded URL built in GetInvalidCloudFiles, not to the
        /// UNC path.
        /// </summary>
        private readonly int MAX_DEFINED_LENGTH = 250;

        private readonly Lazy<IStorageSpacesController> _storageSpacesController;
        private readonly Lazy<IEnterpriseStorageController> _enterpriseStorageController;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IUserController> _userController;

        public CloudFilesCheckupReportTask(
            Lazy<ITaskManager> taskManager,
            Lazy<IStorageSpacesController> storageSpacesController,
            Lazy<IEnterpriseStorageController> enterpriseStorageController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IPackageController> packageController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IUserController> userController
            )
        {
            _mailHelper = mailHelper;
            _enterpriseStorageController = enterpriseStorageController;
            _storageSpacesController = storageSpacesController;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _userController = userController;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start CloudFilesCheckNameSpecialCharsAndLenghtTask");

                var task = _taskManager.Value.TopTask;

                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                var email = ((string)task.GetParamValue(EMAIL)).ToString();
                int.TryParse((string)task.GetParamValue(OrganizationItemId), out int itemId);
                // A missing or unparsable value leaves sendGlobalReport false, so no combined
                // report is sent.
                bool.TryParse(((string)task.GetParamValue(SendGlobalReport)).ToString(), out bool sendGlobalReport);

                _taskManager.Value.WriteParameter("email", email);
                _taskManager.Value.WriteParameter("itemId", itemId);
                _taskManager.Value.WriteParameter("sendGlobalReport", sendGlobalReport);

                var allOrganizations = _organizationController.Value.GetOrganizations(task.PackageId, true);

                var reports = new List<CloudFilesReport>();

                // Caches one storage service per storage space id for this run, so each space is
                // looked up only once however many folders share it.
                var allServices = new Dictionary<int, StorageSpaceServices>();

                var organizations = allOrganizations.Where(o => itemId == 0 || o.Id == itemId)
                                                          .ToArray();

                foreach (var org in organizations)
                {
                    var organizationGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);
                    // The dedicated invalid-file-names address wins; the general notification
                    // addresses are only used when it is null or empty.
                    string mailTo = string.IsNullOrEmpty(organizationGeneralSettings?.NotifyInvalidFileNamesEmail)
                        ? organizationGeneralSettings?.EmailAddressesToNotify
                        : organizationGeneralSettings?.NotifyInvalidFileNamesEmail;

                    var orgReport = new CloudFilesReport
                    {
                        OrganizationId = org.Id,
                        OrganizationName = org.Name,
                        MailTo = mailTo,
                        EnableCustomerNotification = organizationGeneralSettings?.NotifyInvalidFileNames ?? false,
                        Items = new List<CloudFilesReportItem>()
                    };

                    // An organization's folders are only scanned when a combined report was
                    // requested or that organization enabled notifications; otherwise it gets no
                    // report at all.
                    if (sendGlobalReport || orgReport.EnableCustomerNotification)
                    {
                        var organizationFolders = GetOrganizationFolders(org);
                        if (organizationFolders.Any())
                        {
                            _taskManager.Value.Write(string.Format("Org {0} (Id: {1}) has {2} cloud folders.", org.Name, org.Id, organizationFolders.Count));
                            foreach (var folder in organizationFolders)
                            {
                                try
                                {
                                    // A folder name is flagged for any dot, unlike files, which
                                    // may keep one dot for their extension. The folder is added to
                                    // the report but is still scanned below.
                                    if (HasInvalidChar(folder.Name, INVALID_CHARS) ||
                                        folder.Name.Count(c => c == '.') > 0)
                                    {
                                        folder.ContainsSpecialChars = true;
                                        orgReport.Items.Add(folder);
                                    }

                                    //get report of invalid files for the folder
                                    StorageSpaceServices service;
                                    if (!allServices.ContainsKey(folder.StorageSpaceId))
                                    {
                                        //initialize service
                                        var space = _storageSpacesController.Value.GetStorageSpaceById(folder.StorageSpaceId);
                                        if (space == null)
                                            throw new Exception(string.Format("Storage space with id={0} not found", folder.StorageSpaceId));

                                        var enterpriseStorageService = _storageSpacesController.Value.GetStorageSpaceService(space.ServiceId);
                                        allServices.Add(folder.StorageSpaceId, enterpriseStorageService);
                                    }
                                    service = allServices[folder.StorageSpaceId];

                                    var invalidFiles = GetInvalidCloudFiles(service, folder);

                                    orgReport.Items.AddRange(invalidFiles);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Value.WriteError(ex);
                                }
                            }

                            // Organizations with no findings are left out, so they get no mail and
                            // do not appear in the combined report.
                            if (orgReport.Items.Any())
                                reports.Add(orgReport);
                        }
                    }
                }

                //send message for organization
                var tasks = new List<Task>();
                foreach (var report in reports)
                {
                    // Per-organization mail needs findings, notifications turned on, and a
                    // non-empty recipient. A report kept only for the combined report is skipped
                    // here.
                    if (report.Items.Any() && report.EnableCustomerNotification && !string.IsNullOrEmpty(report.MailTo))
                    {
                        // A one-element list makes the spreadsheet hold only this organization's
                        // rows.
                        var reportList = new List<CloudFilesReport> { report };
                        var reportManager = new CloudFilesCheckupReportManager(reportList, _taskManager.Value);

                        //prepare excel file
                        var sheetColumns = reportManager.GenerateReportExcelData();

                        var reportGen = new ExcelReportGenerator(new List<ExcelSheetReportData>
                        {
                            new ExcelSheetReportData
                            {
                                Name = "CloudFoldersAndFilesReport",
                                Columns = sheetColumns
                            }
                        });

                        var ms = reportGen.Generate();

                        // The callback does not send directly; it starts a Task and adds it to the
                        // list that Task.WaitAll waits on below.
                        _taskManager.Value.RunActionInsideTask("CloudFilesCheckNameSpecialCharsAndLenghtTask",
                            "SEND_CUSTOMER_CLOUD_FILES_CHECKUP_REPORT", () =>
                            {
                                var orgModel =
                                    OrganizationCloudFilesCheckupReportLetterExtension.GetModel(user,
                                        report.OrganizationName, report.Items);

                                var attachments = new List<Attachment>();
                                PrepareExcelAttachment(
                                    string.Format("CloudFilesCheckupReport_{0}_{1:yyyy-MM-dd}.xlsx", report.OrganizationId,
                                        DateTime.Now.Date), ms.ToArray(), attachments);

                                // Any exception from SendMessage, including a missing template,
                                // ends only this background send and is not logged.
                                var t = new Task(() =>
                                {
                                    try
                                    {
                                        SendMessage(user, report.MailTo, attachments, orgModel,
                                            "OrganizationCloudFilesCheckupReportLetter");
                                    }
                                    catch
                                    {
                                        // ignored
                                    }
                                });
                                t.Start();
                                tasks.Add(t);
                            });

                    }
                }

                // Blocks until every started per-organization send has finished before the
                // combined report is built.
                Task.WaitAll(tasks.ToArray());

                if (sendGlobalReport)
                {
                    // The attachment is named after the organization when exactly one was
                    // selected, and "AllOrgs" otherwise.
                    var orgName = organizations.Length == 1 ? organizations.Single().Name : "AllOrgs";
                    var reportManager = new CloudFilesCheckupReportManager(reports, _taskManager.Value);

                    //prepare excel file
                    var sheetColumns = reportManager.GenerateReportExcelData();

                    var reportGen = new ExcelReportGenerator(new List<ExcelSheetReportData>
                    {
                        new ExcelSheetReportData
                        {
                            Name = "CloudFoldersAndFilesReport",
                            Columns = sheetColumns
                        }
                    });

                    var ms = reportGen.Generate();

                    // The letter model carries no rows; the findings travel only in the attached
                    // spreadsheet.
                    var orgModel = new OrganizationCloudFilesCheckupReportLetter
                    {
                        User = user,
                        OrganizationName = orgName,
                        Items = new List<OrganizationCloudFilesCheckupReportItem>()
                    };

                    //send report with all data
                    var attachments = new List<Attachment>();
                    PrepareExcelAttachment(
                        string.Format("CloudFilesCheckupReport_{0}_{1:yyyy-MM-dd}.xlsx", orgName, DateTime.Now.Date), ms.ToArray(), attachments);

                    // Sent whenever the combined report was requested, even when no organization
                    // had findings and the report is empty.
                    SendMessage(user, email, attachments, orgModel, "CloudFilesCheckupReportLetter");
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the per-folder loop, such as a missing parameter or the
                // owner lookup, ends the whole run and is only logged; the end marker below is
                // still written.
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End CloudFilesCheckNameSpecialCharsAndLenghtTask");
        }


        /// <summary>
        /// Builds report items for every entry under the folder's UNC path whose name breaks the
        /// character or dot rules or whose encoded URL is too long. Entries that pass are dropped.
        /// </summary>
        private List<CloudFilesReportItem> GetInvalidCloudFiles(StorageSpaceServices service, CloudFilesReportItem folder)
        {
            var result = new List<CloudFilesReportItem>();
            var invalidFiles = service.GetFilesAndDirectoriesRecursive(folder.UncPath);
            foreach (var invalidFile in invalidFiles)
            {
                var exceedMaximumLength = false;
                // An entry whose listing failed with PathTooLongException is counted as too long
                // without measuring its URL.
                if (!string.IsNullOrWhiteSpace(invalidFile.ErrorMessage) && invalidFile.ErrorType == typeof(System.IO.PathTooLongException).Name)
                    exceedMaximumLength = true;

                var containsSpecialChars = HasInvalidChar(invalidFile.File.Name, INVALID_CHARS);
                if (!containsSpecialChars)
                {
                    var dotsCounts = invalidFile.File.Name.Count(c => c == '.');
                    // Directories are flagged for any dot, files only for more than one.
                    // "report.txt" (1 dot) passes, while "report.v2.txt" (2 dots) and a folder
                    // "v1.0" are flagged.
                    containsSpecialChars = invalidFile.File.IsDirectory ? dotsCounts > 0 : dotsCounts > 1;
                }

                // With UncPath "\\srv\share\Org" and full name "\\srv\share\Org\A\b.txt", urlPath
                // is "A/b.txt". Each segment is then encoded on its own, giving "<folder
                // url>/A/b.txt", and the length check measures this encoded form.
                var urlPath = invalidFile.File.FullName.Replace(folder.UncPath, "").Replace("\\", "/").TrimStart('/');
                var url = $"{folder.Url}/{string.Join("/", urlPath.Split('/').Select(Uri.EscapeDataString))}";

                // The URL length is only measured when the listing did not already report a
                // path-too-long error.
                if (!exceedMaximumLength)
                    exceedMaximumLength = ExceedMaximumLength(url, MAX_DEFINED_LENGTH);

                if (containsSpecialChars || exceedMaximumLength)
                {
                    var isFile = !invalidFile.File.IsDirectory;
                    var add = new CloudFilesReportItem
                    {
                        FolderType = folder.FolderType,
                        Url = url,
                        UncPath = invalidFile.File.FullName,
                        ContainsSpecialChars = containsSpecialChars,
                        ExceedMaximumLength = exceedMaximumLength,
                        Reason = invalidFile.ErrorMessage,
                    };

                    // A directory's item keeps its full path as FolderName, and Name is left unset
                    // unless the path-too-long error supplies the generic message.
                    if (invalidFile.File.IsDirectory)
                    {
                        add.FolderName = invalidFile.File.FullName;
                        add.ItemType = "FOLDER";
                        if(invalidFile.ErrorType != null && invalidFile.ErrorType == typeof(System.IO.PathTooLongException).Name)
                        {
                            add.Name = "There is one or more files or folder with long file name in the folder.";
                        }
                    }
                    else
                    {
                        add.Name = invalidFile.File.Name;
                        // The parent path is the full name with "\\" plus the file name removed.
                        // "\\srv\share\Org\A\b.txt" gives "\\srv\share\Org\A".
                        add.FolderName = invalidFile.File.FullName.Replace("\\" + invalidFile.File.Name, "");
                        add.ItemType = "FILE";
                    }

                    result.Add(add);
                }
            }

            return result;
        }

        /// <summary>
        /// Lists shared folders first, then personal ones, as report items tagged "SHARED" or
        /// "PERSONAL". StorageSpaceId tells DoWork which storage service to use for each folder.
        /// </summary>
        private List<CloudFilesReportItem> GetOrganizationFolders(Organization org)
        {
            var result = new List<CloudFilesReportItem>();

            var sharedFolders = _enterpriseStorageController.Value.GetEnterpriseFolders(org.Id, false, false).ToList();
            result.AddRange(sharedFolders.Select(f => new CloudFilesReportItem
            {
                FolderType = "SHARED",
                ItemType = "FOLDER",
                FolderName = f.FullName,
                Name = f.Name,
                Url = f.Url,
                UncPath = f.UncPath,
                StorageSpaceId = f.StorageSpaceId
            }));

            var personalFolders = _enterpriseStorageController.Value.GetPersonalFolders(org.Id, false).ToList();
            result.AddRange(personalFolders.Select(f => new CloudFilesReportItem
            {
                FolderType = "PERSONAL",
                ItemType = "FOLDER",
                FolderName = f.FullName,
                Name = f.Name,
                Url = f.Url,
                UncPath = f.UncPath,
                StorageSpaceId = f.StorageSpaceId
            }));

            return result;
        }

        /// <summary>
        /// Returns on the first listed substring found. "a#b" is true at "#", while "a-b" checks
        /// all fifteen entries and returns false.
        /// </summary>
        private static bool HasInvalidChar(string input, string[] invalidChars)
        {
            foreach (var invalidChar in invalidChars)
            {
                if (input.Contains(invalidChar))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Null or empty input counts as length 0 and is never too long; the limit is exclusive, so
        /// 250 characters pass and 251 fail.
        /// </summary>
        private static bool ExceedMaximumLength(string input, int maxLength)
        {
            var result = 0;
            if (!string.IsNullOrEmpty(input))
                result = input.Length;

            return result > maxLength;
        }

        /// <summary>
        /// Loads the package owner's named template and fills its subject and body from the model.
        /// It picks the HTML or text body by the owner's preference and sends the message with the
        /// given attachments. A missing template throws instead of sending.
        /// </summary>
        private void SendMessage(UserInfo user, string email, List<Attachment> attachments,
            OrganizationCloudFilesCheckupReportLetter model, string mailTemplate)
        {
            _taskManager.Value.Write("SendMessage");

            var letter = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);
            if (letter is null)
                throw new System.Data.ObjectNotFoundException(string.Format("Mail template for user (id={0}) was not found.", user.UserId));

            var sender = letter.From ?? string.Empty;
            var cc = letter.CC ?? string.Empty;

            var subject = letter.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? letter.HtmlBody : letter.TextBody;
            var priority = letter.Priority;

            var templateHashtable = StatementModelExtension.GetTemplateHashtable(model, _userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            _taskManager.Value.WriteParameter("from", sender);
            _taskManager.Value.WriteParameter("cc", cc);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);

            var result = _mailHelper.Value.SendMessage(sender, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority, isHtml, attachments.ToArray(), letter.AipLabelId);

            // The mail helper's return value is treated as success only when it is 0; any other
            // code is logged as an error but not thrown.
            if (result == 0)
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            else
            {
                _taskManager.Value.WriteError("SendMessage error ", new[] { "error code", result.ToString() });
            }

            _taskManager.Value.WriteParameter("", result);

            _taskManager.Value.Write("End SendMessage");
        }
    }
}
