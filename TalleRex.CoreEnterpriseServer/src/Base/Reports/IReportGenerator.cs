/*
 * Contract for report generators that return their output as an in-memory stream.
 */
using System.IO;

namespace TalleRex.CoreEnterpriseServer.Base.Reports
{
    public interface IReportGenerator
    {
        MemoryStream Generate();
    }
}
