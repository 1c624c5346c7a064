/*
 * Builds a one-sheet Excel workbook in memory from column data and wraps a stream as a mail
 * attachment with the xlsx content type.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    public static class ExcelAttachmentsHelper
    {
        /// <summary>
        /// The attachment reads from the given stream rather than copying it, so the stream must
        /// stay open until the mail is sent.
        /// </summary>
        public static Attachment[] PrepareExcelFileAttachments(Stream stream, string excelFileName)
        {
            return new Attachment[]
            {
                new Attachment(stream, excelFileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
            };
        }

        public static MemoryStream GenerateExcelFileData(IEnumerable<ExcelSheetColumn> generateExcelReportData, string excelSheetName)
        {
            MemoryStream dataStream = null;
            try
            {
                var generator = new ExcelReportGenerator(new[]
                {
                    new ExcelSheetReportData()
                    {
                        Name = excelSheetName,
                        Columns = generateExcelReportData,
                    },
                });
                // On success the caller owns the returned stream and must dispose it.
                dataStream = generator.Generate();
                return dataStream;
            }
            catch
            {
                dataStream?.Dispose();
                throw;
            }
        }
    }
}
