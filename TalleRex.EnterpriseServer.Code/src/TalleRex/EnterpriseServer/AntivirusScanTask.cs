/*
 * Runs a scheduled antivirus scan of web sites and mails the findings. DoWork reads SERVICE_ID
 * from the current top task, keeps the child packages of the task's package whose "Web" service
 * matches, refreshes signatures, and scans each package in turn. Each package owner with findings
 * gets a letter built by SendEMail, and the collected findings then go in one letter to the user
 * owning the task's package.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using Server;
    using TalleRex.Providers.Web;
    using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
    using System.Net.Mail;
    using TalleRex.EnterpriseServer.MailTemplate;

    public class AntivirusScanTask : SchedulerTask
    {
        public override void DoWork()
        {
            BackgroundTask topTask = TaskManager.TopTask;
            // get task params
            int serviceId = Convert.ToInt32(TaskManager.TopTask.GetParamValue("SERVICE_ID"));

            List<PackageInfo> parents = PackageController.GetPackagePackages(TaskManager.TopTask.PackageId, true);
            var packages = new List<PackageInfo>();

            // Convert.ToInt32 turns a missing (null) parameter into 0, so an absent SERVICE_ID
            // ends the task here with an error, before any scan or mail.
            if (serviceId == 0)
            {
                TaskManager.WriteError("ServiceId parameter is null");
                return;
            }

            packages.AddRange(parents.Where(x => PackageController.GetPackageServiceId(x.PackageId, "Web") == serviceId));

            TaskManager.Write("Packages to scan: " + packages.Count + ", ServiceId = " + serviceId);

            //Swap List for equal Scans Freaquency in every range
            if ((int)DateTime.Now.DayOfWeek%2 == 0)
            {
                // DayOfWeek counts Sunday as 0, so on Sunday, Tuesday, Thursday and Saturday the
                // packages at the end of the list are scanned first.
                packages.Reverse();
            }

            List<ClamScanResult> MalwareReports = new List<ClamScanResult>();


            // A failed signature update is only logged as a warning, and the scan still goes
            // ahead.
            try
            {
                WebServerController.UpdateSignature(serviceId);
                TaskManager.Write("Signature updated");
            }
            catch (Exception e)
            {
                TaskManager.WriteWarning("Signature update error: " + e.Message);
            }

            foreach (PackageInfo package in packages)
            {
                List<ClamScanResult> result = WebServerController.ScanWebSites(package.PackageId, 0);

                if (result.Count > 0)
                {
                    // The owner letter passes false, so SendEMail also requires the template's
                    // ResellerEnable flag for it.
                    SendEMail(PackageController.GetPackageOwner(package.PackageId), result, false);
                    MalwareReports.AddRange(result);
                }
            }

            if (MalwareReports.Count > 0)
            {
                // Sent only if at least one package had findings.
                SendEMail(UserController.GetUser(PackageController.GetPackage(topTask.PackageId).UserId), MalwareReports, true);
            }
        }


        /// <summary>
        /// Uses the recipient's "AntiVirusAdminLetter" template and sends nothing if it is
        /// disabled. The user's HtmlMail flag picks the HTML or text body.
        /// </summary>
        private static void SendEMail(UserInfo user, List<ClamScanResult> result,  bool bSendToAdmin)
        {

            TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem mailTemplateItem = UserController.GetMailTemplate(user.UserId, "AntiVirusAdminLetter");

            if (!mailTemplateItem.Enable)
                return;

            if (!bSendToAdmin && !mailTemplateItem.ResellerEnable)
                return;

            var templateModel = AntiVirusLetterExtension.GetModel(user.UserId, result);
            string from = mailTemplateItem.From;
            string cc = mailTemplateItem.CC;
            string subject = mailTemplateItem.Subject;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
            MailPriority priority = mailTemplateItem.Priority;

            // Line breaks in the site name become <br/> before the hashtable is built, so they
            // show in HTML mail.
            if (isHtml)
                templateModel.Site.Name = templateModel.Site.Name.Replace(Environment.NewLine, "<br/>");

            var templateHashtable = templateModel.GetTemplateHashtable();


            body = PackageController.EvaluateTemplate(body, templateHashtable);
            subject = PackageController.EvaluateTemplate(subject, templateHashtable);
            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", user.Email);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("body", body);
            MailHelper.SendMessage(from, user.Email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);


        }





    }
}
