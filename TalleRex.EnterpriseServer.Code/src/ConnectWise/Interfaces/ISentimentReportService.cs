/*
 * Asynchronously exports negative-sentiment tickets for one company and date range as Excel file
 * bytes. The export can be cancelled.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces
{
    public interface ISentimentReportService
    {
        Task<byte[]> ExportNegativeSentimentTicketsToExcelAsync(DateTime dateFrom, DateTime dateTo, string company, CancellationToken cancellationToken);
    }
}
