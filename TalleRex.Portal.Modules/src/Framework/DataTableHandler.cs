using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal
{
    /// <summary>
    /// DataTableHandler.ashx: the address of the data tables whose rows come from a module's own data source
    /// ("DataTableHandler.ashx?callMethod=NAME&amp;..."): answers the signed-in user with the PageDataTableModel of the
    /// source NAME names, or the value a module's row link shows (a password's, a certificate's, a backup object's last
    /// history record), as JSON; an unknown name answers 404.
    /// </summary>
    public class DataTableHandler : IHttpHandler, IRequiresSessionState
    {
        private static readonly Dictionary<string, Func<HttpContext, object>> DataSources =
            new Dictionary<string, Func<HttpContext, object>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Passwords.GetPasswordsHistoryDataSource"] = Documentation.Passwords.PasswordsHistory.GetPasswordsHistoryDataSource,
                ["Passwords.GetValue"] = Documentation.Passwords.PasswordsHistory.GetValue,
                ["Certificates.GetCertificatesHistoryDataSource"] = Documentation.Certificates.CertificatesHistory.GetCertificatesHistoryDataSource,
                ["Certificates.GetValue"] = Documentation.Certificates.CertificatesHistory.GetValue,
                ["StorageSpaces.GetArchiveWizardOrgs"] = StorageSpaces.StorageMigrationArchiving.GetArchiveWizardOrgs,
                ["StorageSpaces.GetMigrationWizardWebsites"] = StorageSpaces.StorageMigrationWebsites.GetMigrationWizardWebsites,
                ["StorageSpaces.GetWizardFolders"] = StorageSpaces.StorageMigrationFolders.GetWizardFolders,
                ["BackupReport.Events.Job.GetRestorePointsDataSource"] = ExchangeServer.UserControls.BackupReportEvent_Job.GetRestorePointsDataSource,
                ["BackupReport.Events.VM.GetObjectsDataSource"] = ExchangeServer.UserControls.BackupReportEvent_VM.GetObjectsDataSource,
                ["BackupReport.Events.VM.GetObjectCopiesDataSource"] = ExchangeServer.UserControls.BackupReportEvent_VM.GetObjectCopiesDataSource,
                ["BackupReport.Events.VM.GetObjectHistoryDataSource"] = ExchangeServer.UserControls.BackupReportEvent_VM.GetObjectHistoryDataSource,
                ["BackupReport.Events.VM.GetObjectBriefHistoryDataSource"] = ExchangeServer.UserControls.BackupReportEvent_VM.GetObjectBriefHistoryDataSource,
                ["BackupReport.Events.VM.GetRestorePointsDataSource"] = ExchangeServer.UserControls.BackupReportEvent_VM.GetRestorePointsDataSource,
                ["BackupReport.Events.VM.GetLastObjectHistoryItem"] = ExchangeServer.UserControls.BackupReportEvent_VM.GetLastObjectHistoryItem,
                ["BackupReport.GetMetricDetailsDataSource"] = ExchangeServer.BackupReport.GetMetricDetailsDataSource,
                ["WinAgent.Settings.GetWinAgentSettingsDataSource"] = ExchangeServer.UserControls.WinAgentSettings.GetWinAgentSettingsDataSource,
                ["WinAgent.Settings.GetDevicesDataSource"] = ValreLor.Portal.ExchangeServer.UserControls.WinAgentSettingsEdit.GetDevicesDataSource,
                ["HyperV.Vm.GetDataSource"] = VPS2016.VmGrid.GetDataSource,
                ["VmTemplates.GetDataSource"] = VPS2016.VmTemplates.GetDataSource
            };

        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            if (!context.Request.IsAuthenticated)
            {
                context.Response.StatusCode = 401;
                return;
            }
            if (!DataSources.TryGetValue(context.Request["callMethod"] ?? "", out var dataSource))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(dataSource(context), SerializerSettings));
        }
    }
}
