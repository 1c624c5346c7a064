using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// The space summary letter (template "PackageSummaryLetter", values from PackageSummaryLetterExtension.GetModel),
    /// the checked AddPackage form, the usage reports and the hard quota.
    /// </summary>
    public partial class PackageController
    {
        // The checked form esPackagesController calls. The AddPackage procedure already refuses a space whose parent
        // would exceed its quotas (GetPackageExceedingQuotas).
        public PackageResult AddPackage(int userId, int planId, string packageName, string packageComments, int statusId, DateTime purchaseDate,
            bool sendLetter = false, bool signup = false, bool checkMaxSpacesOverload = false)
        {
            return AddPackageCore(userId, planId, packageName, packageComments, statusId, purchaseDate, sendLetter, signup);
        }

        public string EvaluatePackageTempate(int packageId, string template, bool signup, bool email)
        {
            PackageSummaryLetter letter = GetPackageSummaryLetter(packageId, signup, email);
            return letter == null ? null : EvaluateTemplate(template, letter.GetTemplateHashtableOverloaded(_userController.Value, _organizationController.Value));
        }

        // As EvaluatePackageTempate: the space's letter with the given account as its user (the owner's otherwise).
        public string EvaluateUserPackageTempate(int userId, int packageId, string template)
        {
            PackageSummaryLetter letter = GetPackageSummaryLetter(packageId, false, false);
            if (letter == null)
            {
                return null;
            }

            UserInfoInternal user = _userController.Value.GetUser(userId);
            if (user != null)
            {
                letter.User = user;
                letter.UserId = user.UserId;
            }

            return EvaluateTemplate(template, letter.GetTemplateHashtableOverloaded(_userController.Value, _organizationController.Value));
        }

        public string GetEvaluatedPackageTemplateBody(int packageId, bool signup)
        {
            PackageInfo package = GetPackage(packageId);
            UserInfo user = package == null ? null : _userController.Value.GetUser(package.UserId);
            if (user == null)
            {
                return null;
            }

            MailTemplateItem template = _userController.Value.GetMailTemplate(package.UserId, nameof(PackageSummaryLetter));
            return EvaluatePackageTempate(packageId, user.HtmlMail ? template.HtmlBody : template.TextBody, signup, false);
        }

        public int SendPackageSummaryLetter(int packageId, bool signup)
        {
            return SendPackageSummaryLetter(packageId, null, null, signup, true);
        }

        public int SendPackageSummaryLetter(int packageId, string to, string bcc, bool signup, bool sendCc)
        {
            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                // the missing space answered as the other space members do
                return _securityContext.CheckPackage(packageId, 0);
            }

            UserInfo user = _userController.Value.GetUser(package.UserId);
            if (user == null)
            {
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
            }

            // the owner's address unless another is given, as SendAccountSummaryLetter; the template's copy only when asked
            MailTemplateItem template = _userController.Value.GetMailTemplate(package.UserId, nameof(PackageSummaryLetter));
            string subject = EvaluatePackageTempate(packageId, template.Subject, signup, true);
            string body = EvaluatePackageTempate(packageId, user.HtmlMail ? template.HtmlBody : template.TextBody, signup, true);

            return _mailHelper.Value.SendMessage(template.From, string.IsNullOrEmpty(to) ? user.Email : to, sendCc ? template.CC : null,
                BuildMessageBccField(bcc), subject, body, null, template.Priority, user.HtmlMail, null, null);
        }

        private PackageSummaryLetter GetPackageSummaryLetter(int packageId, bool signup, bool email)
        {
            return PackageSummaryLetterExtension.GetModel(packageId, signup, email, new TalleRex.Base.Defer.Defer<IPackageController>(() => this),
                _userController, _webServerController, _serverController, _ftpServerController, _mailServerController, _exchangeServerController,
                _filesController);
        }

        // GetPackageDiskspace and GetPackageBandwidth: the space's disk space and its bandwidth over the range
        // (the spaces of userId when no space is given), their tables merged into one report.
        public OverusageReport GetOverusageSummaryReport(int userId, int packageId, DateTime startDate, DateTime endDate)
        {
            var report = new OverusageReport();
            foreach (int id in GetReportPackageIds(userId, packageId))
            {
                report.Merge(GetPackageDiskspace(id));
                report.Merge(GetPackageBandwidth(id, startDate, endDate));
            }

            return report;
        }

        // GetPackageDiskspace, as GetOverusageSummaryReport.
        public OverusageReport GetDiskspaceOverusageDetailsReport(int userId, int packageId)
        {
            var report = new OverusageReport();
            foreach (int id in GetReportPackageIds(userId, packageId))
            {
                report.Merge(GetPackageDiskspace(id));
            }

            return report;
        }

        // GetPackageBandwidth, as GetOverusageSummaryReport.
        public OverusageReport GetBandwidthDetailsReport(int userId, int packageId, DateTime startDate, DateTime endDate)
        {
            var report = new OverusageReport();
            foreach (int id in GetReportPackageIds(userId, packageId))
            {
                report.Merge(GetPackageBandwidth(id, startDate, endDate));
            }

            return report;
        }

        private IEnumerable<int> GetReportPackageIds(int userId, int packageId)
        {
            return packageId > 0 ? new[] { packageId } : GetMyPackages(userId).Select(p => p.PackageId);
        }

        // IFilesController.ApplyEnableHardQuotaFeature sets the space folder's hard quota from its quotas.
        public void UpdatePackageHardQuota(int packageId)
        {
            _filesController.Value.ApplyEnableHardQuotaFeature(packageId);
        }
    }
}
