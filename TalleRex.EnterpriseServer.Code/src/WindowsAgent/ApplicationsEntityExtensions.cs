using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// An Applications row as the application lists show it (WindowsAgentController.ComplianceSettingEditsAndApplications); null stays null. The row
    /// holds name, version and vendor (TalleRex.EnterpriseServer.DataBase Migration 4293); a device name, when given, is the one device listed.
    /// </summary>
    public static class ApplicationsEntityExtensions
    {
        public static ApplicationInfo ToApplicationInfo(this ApplicationsEntity application, string deviceName = null)
        {
            if (application == null)
                return null;

            return new ApplicationInfo
            {
                Id = application.Id,
                Name = application.Name,
                Version = application.Version,
                Vendor = application.Vendor,
                DevicesNames = deviceName == null ? null : new[] { deviceName },
            };
        }
    }
}
