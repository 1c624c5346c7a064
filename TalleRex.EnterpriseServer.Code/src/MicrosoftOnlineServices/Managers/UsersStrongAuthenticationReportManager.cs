/*
 * Builds an Excel workbook listing users' multi-factor authentication data, grouped by
 * organization, on one sheet named "UsersWithoutMfaEnabled". GetReportExcelData is the entry
 * point: GenerateReportData wraps the columns from GenerateReportSheetData into a sheet, and the
 * inherited ExcelReportGenerator turns that sheet into bytes. The sheet is built column by column
 * rather than row by row, with 13 parallel columns. Every step appends exactly one cell to each of
 * them, so all columns always hold the same number of cells. The isAdminReport flag decides
 * whether headers sit on the columns themselves or are repeated inside each organization block.
 */
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    public class UsersStrongAuthenticationReportManager : BaseExcelReportManager
    {
        /// <summary>
        /// The report data has to be handed to the generator before Generate is called. The
        /// generator's output is then copied into a byte array for the caller.
        /// </summary>
        public byte[] GetReportExcelData(Dictionary<Organization, List<EMSReportUserMFAData>> reportData, bool isAdminReport)
        {
            this.ExcelReportGenerator.SetReportData(this.GenerateReportData(reportData, isAdminReport));
            return this.ExcelReportGenerator.Generate().ToArray();
        }

        /// <summary>
        /// Always returns a list with at most one sheet. The sheet's columns come from
        /// GenerateReportSheetData.
        /// </summary>
        private IEnumerable<ExcelSheetReportData> GenerateReportData(
          Dictionary<Organization, List<EMSReportUserMFAData>> reportData,
          bool isAdminReport)
        {
            List<ExcelSheetReportData> excelSheetReportDataList = new List<ExcelSheetReportData>();
            string sheetName = "UsersWithoutMfaEnabled";
            IEnumerable<ExcelSheetColumn> reportSheetData = this.GenerateReportSheetData(reportData, isAdminReport);
            if (reportSheetData != null)
                excelSheetReportDataList.Add(new ExcelSheetReportData()
                {
                    Name = sheetName,
                    Columns = reportSheetData
                });
            return excelSheetReportDataList;
        }

        /// <summary>
        /// Walks the organizations sorted by name, and the users within each sorted by user
        /// principal name. Each user becomes one cell in each of the 13 columns. A non-admin report
        /// with a single organization has only user rows. Its headers are the column names.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateReportSheetData(
          Dictionary<Organization, List<EMSReportUserMFAData>> reportData,
          bool isAdminReport)
        {
            // In an admin report the column names are empty and have no style, because headers are
            // written as cells inside each organization block instead. Otherwise the names are the
            // headers and use the bordered style.
            DocumentFormat.OpenXml.UInt32Value nameStyleIndex = isAdminReport ? null : this.StyleIndexBorderedCell;
            ExcelSheetColumn userPrincipalNameColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "User Principal Name" : string.Empty,
                Width = 50,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn fullNameColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Full Name" : string.Empty,
                Width = 30,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn entraAdLevelColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Entra AD Level" : string.Empty,
                Width = 20,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn azureRolesColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Azure Roles" : string.Empty,
                Width = 30,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn mobileNumberColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Mobile Number" : string.Empty,
                Width = 20,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn officeNumberColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Office Number" : string.Empty,
                Width = 20,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn locationColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Location" : string.Empty,
                Width = 20,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn mfaStateColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "MFA State" : string.Empty,
                Width = 20,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn mfaCapableColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "MFA Capable" : string.Empty,
                Width = 20,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn strongAuthMethodsColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Strong Auth Methods" : string.Empty,
                Width = 30,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn userDefaultMethodColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Default sign-in method" : string.Empty,
                Width = 30,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn excludedColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Excluded from MFA Compliance" : string.Empty,
                Width = 30,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            ExcelSheetColumn exclusionReasonColumn = new ExcelSheetColumn()
            {
                Name = !isAdminReport ? "Exclusion Reason" : string.Empty,
                Width = 40,
                NameStyleIndex = nameStyleIndex,
                CellType = new DocumentFormat.OpenXml.Spreadsheet.CellValues?(DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            };
            // A materialized copy sorted by the organization's name. Organizations therefore
            // appear alphabetically, whatever order the dictionary holds them in.
            foreach (KeyValuePair<Organization, List<EMSReportUserMFAData>> keyValuePair in reportData.OrderBy(x => ((ServiceProviderItem)x.Key).Name).ToList())
            {
                // An admin report, or any report with two or more organizations, gives each
                // organization its own block. The block is an empty row, a bold title row, another
                // empty row and a bordered header row, followed by the users. For example, an
                // organization with 3 users adds 4 + 3 = 7 cells to each column. A non-admin
                // report with several organizations has both the column names and these per-block
                // headers.
                if (isAdminReport || reportData.Count > 1)
                {
                    AddEmptyRow(userPrincipalNameColumn, fullNameColumn, entraAdLevelColumn, azureRolesColumn, mobileNumberColumn, officeNumberColumn, locationColumn, mfaStateColumn, mfaCapableColumn, strongAuthMethodsColumn, userDefaultMethodColumn, excludedColumn, exclusionReasonColumn);
                    // The organization title goes only in the first column, in bold. The other 12
                    // columns still get an empty cell so their counts stay equal.
                    userPrincipalNameColumn.AddCell("Organization: '" + ((ServiceProviderItem)keyValuePair.Key).Name + "'", this.StyleFontBold);
                    fullNameColumn.AddCell(string.Empty);
                    entraAdLevelColumn.AddCell(string.Empty);
                    azureRolesColumn.AddCell(string.Empty);
                    mobileNumberColumn.AddCell(string.Empty);
                    officeNumberColumn.AddCell(string.Empty);
                    locationColumn.AddCell(string.Empty);
                    mfaStateColumn.AddCell(string.Empty);
                    mfaCapableColumn.AddCell(string.Empty);
                    strongAuthMethodsColumn.AddCell(string.Empty);
                    userDefaultMethodColumn.AddCell(string.Empty);
                    excludedColumn.AddCell(string.Empty);
                    exclusionReasonColumn.AddCell(string.Empty);
                    AddEmptyRow(userPrincipalNameColumn, fullNameColumn, entraAdLevelColumn, azureRolesColumn, mobileNumberColumn, officeNumberColumn, locationColumn, mfaStateColumn, mfaCapableColumn, strongAuthMethodsColumn, userDefaultMethodColumn, excludedColumn, exclusionReasonColumn);
                    // The repeated header texts match the non-admin column names set above. A
                    // renamed column needs both places changed.
                    userPrincipalNameColumn.AddCell("User Principal Name", this.StyleIndexBorderedCell);
                    fullNameColumn.AddCell("Full Name", this.StyleIndexBorderedCell);
                    entraAdLevelColumn.AddCell("Entra AD Level", this.StyleIndexBorderedCell);
                    azureRolesColumn.AddCell("Azure Roles", this.StyleIndexBorderedCell);
                    mobileNumberColumn.AddCell("Mobile Number", this.StyleIndexBorderedCell);
                    officeNumberColumn.AddCell("Office Number", this.StyleIndexBorderedCell);
                    locationColumn.AddCell("Location", this.StyleIndexBorderedCell);
                    mfaStateColumn.AddCell("MFA State", this.StyleIndexBorderedCell);
                    mfaCapableColumn.AddCell("MFA Capable", this.StyleIndexBorderedCell);
                    strongAuthMethodsColumn.AddCell("Strong Auth Methods", this.StyleIndexBorderedCell);
                    userDefaultMethodColumn.AddCell("Default sign-in method", this.StyleIndexBorderedCell);
                    excludedColumn.AddCell("Excluded from MFA Compliance", this.StyleIndexBorderedCell);
                    exclusionReasonColumn.AddCell("Exclusion Reason", this.StyleIndexBorderedCell);
                }
                // Users are sorted with the default string comparer, so a null principal name
                // sorts ahead of the others. A null name is written as an empty cell.
                foreach (EMSReportUserMFAData data in keyValuePair.Value.OrderBy(x => x.UserPrincipalName).ToList())
                {
                    userPrincipalNameColumn.AddCell(data.UserPrincipalName ?? string.Empty);
                    fullNameColumn.AddCell(data.FullName ?? string.Empty, this.StyleCentered);
                    entraAdLevelColumn.AddCell(data.EntraAdLevel ?? string.Empty, this.StyleCentered);
                    // The roles cell text and its style are worked out separately. Both are
                    // empty-safe, so a user without roles gets an empty, centered cell.
                    azureRolesColumn.AddCell(this.GetAzureRolesFormatted(data), this.GetStyleForAzureRolesColumn(data));
                    mobileNumberColumn.AddCell(data.MobileNumber ?? string.Empty, this.StyleCentered);
                    officeNumberColumn.AddCell(data.OfficeNumber ?? string.Empty, this.StyleCentered);
                    locationColumn.AddCell(data.Location ?? string.Empty, this.StyleCentered);
                    mfaStateColumn.AddCell(data.MfaState ?? string.Empty, this.StyleCentered);
                    mfaCapableColumn.AddCell(data.MfaCapable ?? string.Empty, this.StyleCentered);
                    strongAuthMethodsColumn.AddCell(GetMfaMethodsFormatted(data), this.StyleCentered);
                    userDefaultMethodColumn.AddCell(data.UserPreferredMfaMethod ?? string.Empty, this.StyleCentered);
                    // The flag becomes "Yes" or "No" rather than a boolean value.
                    excludedColumn.AddCell(data.ExcludeFromMFACompliance ? "Yes" : "No", this.StyleCentered);
                    // The reason is written only for excluded users. A non-excluded user gets an
                    // empty cell even if a reason is set, and an excluded user with a null reason
                    // also gets an empty cell.
                    exclusionReasonColumn.AddCell(data.ExcludeFromMFACompliance ? data.ExclusionReasonMFACompliance ?? string.Empty : string.Empty, this.StyleCentered);
                }
            }
            // The order of this list sets the left-to-right order of the sheet's columns. It
            // matches the order used for header and data cells above.
            return new List<ExcelSheetColumn>()
            {
                userPrincipalNameColumn,
                fullNameColumn,
                entraAdLevelColumn,
                azureRolesColumn,
                mobileNumberColumn,
                officeNumberColumn,
                locationColumn,
                mfaStateColumn,
                mfaCapableColumn,
                strongAuthMethodsColumn,
                userDefaultMethodColumn,
                excludedColumn,
                exclusionReasonColumn
            };
        }

        /// <summary>
        /// Appends one blank cell to each of the 13 columns passed in, so they all grow by one.
        /// Every column passed in must take part, or its cell count would differ from the others.
        /// </summary>
        private static void AddEmptyRow(
          ExcelSheetColumn columnA,
          ExcelSheetColumn columnB,
          ExcelSheetColumn columnC,
          ExcelSheetColumn columnD,
          ExcelSheetColumn columnE,
          ExcelSheetColumn columnF,
          ExcelSheetColumn columnG,
          ExcelSheetColumn columnH,
          ExcelSheetColumn columnI,
          ExcelSheetColumn columnJ,
          ExcelSheetColumn columnK,
          ExcelSheetColumn columnL,
          ExcelSheetColumn columnM)
        {
            // Blank cells use style index 0, the workbook's first cell format, so spacer rows
            // carry none of the report's border or center styles.
            columnA.AddCell(string.Empty, 0U);
            columnB.AddCell(string.Empty, 0U);
            columnC.AddCell(string.Empty, 0U);
            columnD.AddCell(string.Empty, 0U);
            columnE.AddCell(string.Empty, 0U);
            columnF.AddCell(string.Empty, 0U);
            columnG.AddCell(string.Empty, 0U);
            columnH.AddCell(string.Empty, 0U);
            columnI.AddCell(string.Empty, 0U);
            columnJ.AddCell(string.Empty, 0U);
            columnK.AddCell(string.Empty, 0U);
            columnL.AddCell(string.Empty, 0U);
            columnM.AddCell(string.Empty, 0U);
        }

        /// <summary>
        /// Joins the roles with a comma and space. For example, ["Global Admin", "User Admin"]
        /// gives "Global Admin, User Admin". Null or empty lists give an empty string.
        /// </summary>
        private string GetAzureRolesFormatted(EMSReportUserMFAData data)
        {
            return data.AzureRoles == null || data.AzureRoles.Count == 0 ?
                string.Empty :
                string.Join(", ", data.AzureRoles.ToArray());
        }

        /// <summary>
        /// Chooses the orange-background style when at least one of the user's roles names the
        /// global admin role. Any other case, including null or empty roles, gets the plain
        /// centered style.
        /// </summary>
        private uint GetStyleForAzureRolesColumn(EMSReportUserMFAData data)
        {
            // Spaces are removed before comparing against the enum member's name,
            // case-sensitively. So "Global Admin" becomes "GlobalAdmin" and matches, while "global
            // admin" and "Global Administrator" do not.
            return data.AzureRoles == null || data.AzureRoles.Count == 0 || !data.AzureRoles.Any(x => string.Equals(x.Replace(" ", ""), O365UserRoles.GlobalAdmin.ToString(), StringComparison.InvariantCulture)) ?
                (uint)this.StyleCentered :
                (uint)this.StyleCenteredWithOrangeBackground;
        }

        /// <summary>
        /// Works the same way as the roles formatter. A null or empty method list gives an empty
        /// string, and otherwise the methods are joined with ", ".
        /// </summary>
        private static string GetMfaMethodsFormatted(EMSReportUserMFAData data)
        {
            return data.MfaMethods == null || !data.MfaMethods.Any() ? string.Empty :
                string.Join(", ", data.MfaMethods.ToArray());
        }
    }
}
