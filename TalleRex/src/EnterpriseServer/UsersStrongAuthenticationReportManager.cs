/*
 * Builds a one-sheet Excel report that lists, for each organization, its users' principal names
 * and multi-factor authentication state. The data is turned into two parallel columns whose cells
 * are appended in lockstep, so each row index lines up across both. The sheet is then handed to
 * the base class's generator, and the result is returned as bytes.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Reports;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    public class UsersStrongAuthenticationReportManager : TalleRex.CoreEnterpriseServer.Code.Reports.BaseExcelReportManager
    {
        public byte[] GetReportExcelData(Dictionary<Organization, UserStrongAuthentication[]> reportData)
        {
            // The sheet data is set on the generator before Generate is called.
            ExcelReportGenerator.SetReportData(GenerateReportData(reportData));
            return ExcelReportGenerator.Generate().ToArray();
        }

        private IEnumerable<ExcelSheetReportData> GenerateReportData(Dictionary<Organization, UserStrongAuthentication[]> reportData)
        {
            var sheetReportData = new List<ExcelSheetReportData>();

            var sheetName = "UsersWithoutMfaEnabled";

            var columns = GenerateReportSheetData(reportData);

            // GenerateReportSheetData always returns a list, so the sheet is added even when there
            // are no organizations; in that case it has two columns with no cells.
            if (columns != null)
            {
                sheetReportData.Add(new ExcelSheetReportData { Name = sheetName, Columns = columns });
            }

            return sheetReportData;
        }

        private IEnumerable<ExcelSheetColumn> GenerateReportSheetData(Dictionary<Organization, UserStrongAuthentication[]> reportData)
        {
            var column = new ExcelSheetColumn { Name = "", Width = 50 };
            var column2 = new ExcelSheetColumn { Name = "", Width = 20 };

            // Each organization adds an empty row, a bold name row, another empty row, a header
            // row and one row per user; e.g. an organization with 2 users adds 6 rows.
            foreach (var data in reportData)
            {
                AddEmptyRow(column, column2);

                // The key is cast to ServiceProviderItem to read its Name.
                column.AddCell($"Organization: '{((ServiceProviderItem)data.Key).Name}'", StyleFontBold);
                // Every cell added to one column is matched by a cell in the other, which keeps
                // the rows aligned.
                column2.AddCell(string.Empty);

                AddEmptyRow(column, column2);

                column.AddCell("User Principal Name", StyleIndexBorderedCell);
                column2.AddCell("MFA Enabled", StyleIndexBorderedCell);

                foreach (var item in data.Value)
                {
                    // A user with no requirements object is shown as "Off"; otherwise the
                    // requirement's State text is shown as it is.
                    var mfaEnabled = item.StrongAuthenticationRequirements?.State ?? "Off";
                    column.AddCell(item.UserPrincipalName);
                    column2.AddCell(mfaEnabled, StyleCentered);
                }
            }

            return new List<ExcelSheetColumn> { column, column2 };
        }

        private void AddEmptyRow(ExcelSheetColumn columnA, ExcelSheetColumn columnB)
        {
            columnA.AddCell(string.Empty, 0);
            columnB.AddCell(string.Empty, 0);
        }
    }
}
