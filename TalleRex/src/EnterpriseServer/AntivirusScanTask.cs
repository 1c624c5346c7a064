/*
 * Scans web sites with the antivirus service named by SERVICE_ID and mails the findings. DoWork
 * keeps the packages from GetPackagePackages whose Web service matches that id, tries to update
 * the signatures, and scans each package. For each package with results it notifies the package
 * owner through SendEMail. All results are then collected into one report for the user of the
 * task's own package, sent with bSendToAdmin set. SendEMail reads the recipient's
 * AntiVirusAdminLetter settings, formats the infected files and evaluates the template before
 * sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common.Providers.Base.Web;

namespace TalleRex.EnterpriseServer
{
    public class AntivirusScanTask : SchedulerTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IWebServerController> _webServerController;
        private readonly Lazy<TalleRex.CoreEnterpriseServer.IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMailHelper> _mailHelper;

        public AntivirusScanTask(Lazy<IPackageController> packageController, Lazy<IWebServerController> webServerController,
            Lazy<IMailHelper> mailHelper, Lazy<TalleRex.CoreEnterpriseServer.IUserController> userController, Lazy<ITaskManager> taskManager,
            Lazy<IOrganizationController> organizationController)
        {
            _packageController = packageController;
            _webServerController = webServerController;
            _mailHelper = mailHelper;
            _userController = userController;
            _taskManager = taskManager;
            _organizationController = organizationController;

        }

        public override void DoWork()
        {

            var task = _taskManager.Value.TopTask;

            // Convert.ToInt32 returns 0 for a null parameter, so a missing SERVICE_ID reaches the
            // check below, which logs an error and stops before any scan.
            var ServiceId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue("SERVICE_ID"));

            //Создаем список для проверки
            var allUserPackages = _packageController.Value.GetPackagePackages(_taskManager.Value.TopTask.PackageId, true);

            var packages = new List<PackageInfo>();

            if (ServiceId == 0)
            {
                _taskManager.Value.WriteError("ServiceId parameter is null");
                return;
            }

            // Keeps only packages whose Web service id equals SERVICE_ID; GetPackageServiceId is
            // called once for each package.
            packages.AddRange(allUserPackages.Where(x => _packageController.Value.GetPackageServiceId(x.PackageId, "Web") == ServiceId));

            _taskManager.Value.Write("Packages to scan: " + packages.Count + ", ServiceId = " + ServiceId);

            // DayOfWeek counts from Sunday as 0, so on Sunday, Tuesday, Thursday and Saturday the
            // packages are scanned in reverse order; for example, Tuesday gives 2 % 2 == 0.
            if ((int)DateTime.Now.DayOfWeek % 2 == 0)
                packages.Reverse();

            var scanList = new List<ClamScanResult>();

            // A failed signature update is logged only as a warning, and scanning still goes
            // ahead.
            try
            {
                _webServerController.Value.UpdateSignature(ServiceId);
                _taskManager.Value.Write("Signature updated");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteWarning("Signature update error: " + ex.Message);
            }

            foreach (var package in packages)
            {
                var results = _webServerController.Value.ScanWebSites(package.PackageId, 0);

                // Only packages with findings produce an owner email and add to the combined
                // report.
                if (results.Count != 0)
                {
                    //Отправляем Email владельцу пользователя
                    var pkgUser = _packageController.Value.GetPackageOwner(package.PackageId);
                    SendEMail(pkgUser, results, false);

                    scanList.AddRange(results);
                }
            }
            if (scanList.Count != 0)
            {
                //Отправляем Email администратору
                var pkg = _packageController.Value.GetPackage(task.PackageId);
                var reseller = _userController.Value.GetUser(pkg.UserId);
                SendEMail(reseller, scanList, true);
            }
        }

        private void SendEMail(UserInfo user, List<ClamScanResult> result, bool bSendToAdmin)
        {
            //Получаем параметры письма
            var settings = _userController.Value.GetUserSettings(user.UserId, "AntiVirusAdminLetter");

            // Mail goes out only when EnableLetter parses as true; a missing or unparsable value
            // counts as false.
            if (string.IsNullOrEmpty(settings["EnableLetter"]) || !Utils.ParseBool(settings["EnableLetter"], false))
                return; //Отправка письма отключена

            // Per-package reports also need ResellerReport to be true, while the combined report
            // (bSendToAdmin) skips this check.
            if (!bSendToAdmin && (string.IsNullOrEmpty(settings["ResellerReport"]) || !Utils.ParseBool(settings["ResellerReport"], false)))
                return; //Отправка письма только владельцу ?

            string from = settings["From"];
            string cc = settings["CC"];
            string emailSubject = settings["Subject"];
            string body = user.HtmlMail ? settings["HtmlBody"] : settings["TextBody"];

            var bHtmlMail = user.HtmlMail;

            var priority = System.Net.Mail.MailPriority.Normal;
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                // Priority is parsed as a MailPriority name, ignoring letter case; an unknown name
                // throws.
                priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }

            // Builds plain text with each site name on its own line, then each infected file as
            // "file : virus", then a blank line after each site.
            var sites = string.Empty;
            foreach (var scanResult in result)
            {
                sites = sites + scanResult.siteName + ": " + Environment.NewLine;
                foreach (var file in scanResult.InfectedFiles.ToArray())
                {
                    sites = sites + file.FileName + " : " + file.VirusName + Environment.NewLine;
                }
                sites += Environment.NewLine;
            }

            // Encoding happens before the newline replacement so that the inserted <br/> tags are
            // not themselves escaped.
            if (bHtmlMail)
                sites = System.Net.WebUtility.HtmlEncode(sites).Replace(Environment.NewLine, "<br/>");

            // The site list stands in as a marker during template evaluation and is inserted
            // afterwards, so the evaluated body can use both the prebuilt text and ScanResults.
            var sitesMarker = Guid.NewGuid().ToString("N");
            body = body.Replace("#sites.Name#", sitesMarker);
            // The first name is put in directly, not through the template engine.
            body = body.Replace("#user.FirstName#", user.FirstName);

            string bodyFooter = body;

            // Gives the template the results as ScanResults, each holding the site path and its
            // files with their virus names.
            var scanResultsList = result.Select(scanResult =>
                    new
                    {
                        Path = scanResult.siteName,
                        Files = scanResult.InfectedFiles.Select(file => new { FileNme = file.FileName, Virus = file.VirusName })

                    });

            var templateHashtable = new TemplateHashtable(user, _userController.Value, _organizationController.Value)
                {
                    ["ScanResults"] = scanResultsList
                };
            body = _packageController.Value.EvaluateTemplate(bodyFooter, templateHashtable).Replace(sitesMarker, sites);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", user.Email);
            _taskManager.Value.WriteParameter("subject", emailSubject);
            _taskManager.Value.WriteParameter("body", body);

            // The settings and the HtmlMail choice both belong to the recipient, so each report
            // follows that user's own letter setup.
            _mailHelper.Value.SendMessage(from, user.Email, cc, emailSubject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, bHtmlMail);
        }
    }
}
