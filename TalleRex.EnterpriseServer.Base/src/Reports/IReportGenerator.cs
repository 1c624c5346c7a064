/*
 * Report builders implement Generate, which returns the finished report as a MemoryStream.
 */
using System.IO;

namespace TalleRex.EnterpriseServer.Base.Reports
{
    public interface IReportGenerator
    {
        MemoryStream Generate();
    }
}
