using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Reports
{
    // The devices' local users report, as DevicesLocalUsersReportLogic builds and mails it.
    public interface IDevicesLocalUsersReportLogic
    {
        Task GenerateAllDevicesLocalUsersReportAndSendEmail(string emailToNotify);
        byte[] GenerateDevicesLocalUsersReportExcel(int orgId);
    }
}
