/*
 * Builds a one-sheet Excel report of each user's MFA state, grouped by organization. The sheet is
 * two parallel columns, and each row is formed by adding one cell to each column in step, so both
 * columns must receive the same number of cells. GetReportExcelData hands the sheet to
 * ExcelReportGenerator and returns the generated bytes.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer
{
	public class UsersStrongAuthenticationReportManager : BaseExcelReportManager
	{
		public byte[] GetReportExcelData(Dictionary<Organization, UserStrongAuthentication[]> reportData)
		{
			// SetReportData has to run before Generate, because Generate renders the data that was
			// set.
			ExcelReportGenerator.SetReportData(GenerateReportData(reportData));

			var reportContent = ExcelReportGenerator.Generate();
			return reportContent.ToArray();
		}

		private IEnumerable<ExcelSheetReportData> GenerateReportData(Dictionary<Organization, UserStrongAuthentication[]> reportData)
		{
			var result = new List<ExcelSheetReportData>();

			var sheetName = "UsersWithoutMfaEnabled";
			var columns = GenerateReportSheetData(reportData);

			if (columns != null)
			{
				result.Add(new ExcelSheetReportData
				{
					Name = sheetName,
					Columns = columns
				});
			}

			return result;
		}

		private IEnumerable<ExcelSheetColumn> GenerateReportSheetData(Dictionary<Organization, UserStrongAuthentication[]> reportData)
		{
			// Column A (width 50) holds titles, headers and principal names; column B (width 20)
			// holds the MFA state.
			var columnA = new ExcelSheetColumn { Name = "", Width = 50 };
			var columnB = new ExcelSheetColumn { Name = "", Width = 20 };

			// For each organization this writes a blank row, a bold title row, another blank row,
			// a bordered header row, then one row per user.
			foreach (var data in reportData)
			{
				this.AddEmptyRow(columnA, columnB);
				columnA.AddCell($"Organization: '{((Providers.ServiceProviderItem)data.Key).Name}'", StyleFontBold);
				columnB.AddCell(string.Empty);
				this.AddEmptyRow(columnA, columnB);
				columnA.AddCell("User Principal Name", StyleIndexBorderedCell);
				columnB.AddCell("MFA Enabled", StyleIndexBorderedCell);

				foreach (var userStrongAuth in data.Value)
				{
					// A user with no strong-authentication requirements is shown as "Off".
					var isEnabled = userStrongAuth.StrongAuthenticationRequirements?.State ?? "Off";
					columnA.AddCell(userStrongAuth.UserPrincipalName);
					columnB.AddCell(isEnabled, StyleCentered);
				}
			}

			return new List<ExcelSheetColumn> { columnA, columnB };
		}

		/// <summary>
		/// Adds one blank cell to each column so the two columns stay row-aligned.
		/// </summary>
		private void AddEmptyRow(ExcelSheetColumn columnA, ExcelSheetColumn columnB)
		{
			columnA.AddCell(string.Empty, (UInt32Value)0);
			columnB.AddCell(string.Empty, (UInt32Value)0);
		}
	}
}
