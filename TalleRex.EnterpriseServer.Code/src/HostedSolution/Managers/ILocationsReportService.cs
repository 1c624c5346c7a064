/*
 * Declares one asynchronous method that returns the Excel bytes of the locations report for the
 * organization given by itemId.
 */
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    public interface ILocationsReportService
    {
        Task<byte[]> GetLocationsReportExcelData(int itemId);
    }
}
