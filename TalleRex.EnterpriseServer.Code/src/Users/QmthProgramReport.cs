/*
 * Builds a monthly licensing report that counts, per Office 365 tenant, RDS users whose Office 365
 * offers and published RDS applications both match Office, Visio or Project. It also builds a
 * second list of RDS users who can start an Office application but hold no qualifying offer.
 * QmthReportGenerate and GetAccountsWithoutCompliantLicenses walk every user through the reports
 * manager, fetch each organization's tenant settings once, and test each user's RDS apps against
 * regular expressions the caller supplies. Their results go to GetQmthReportExcelData or
 * GetAdditionalReportExcelData, which lay them out as columns of cells and render them through one
 * shared Excel generator. RDS application lists are cached per collection in a field, and service
 * levels are loaded into a field before the second sheet reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.RemoteDesktopServices;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.Users
{
	public class QmthProgramReport : IQmthProgramReport
	{
		/// <summary>
		/// Created once in the constructor along with the four cell formats, so the style indices
		/// stay valid for every sheet it later renders; each Get...ExcelData call replaces its
		/// report data before generating.
		/// </summary>
		private readonly ExcelReportGenerator _excelReportGenerator;
		private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
		/// <summary>
		/// Style indices returned by AddCellFormat in the constructor; cells pass one of them to
		/// get title, heading or bordered formatting.
		/// </summary>
		private readonly UInt32Value _styleIndexBigTitle;
		private readonly UInt32Value _styleIndexBorderedCell;
		private readonly UInt32Value _styleIndexMiddleTitle;
		private readonly UInt32Value _styleIndexSmallTitle;
		/// <summary>
		/// Installed application names per RDS collection id, filled by GetUserRdsAvailableApps so
		/// users who share a collection cause one remote lookup. It is cleared only at the start of
		/// QmthReportGenerate; GetAccountsWithoutCompliantLicenses reads whatever it already holds.
		/// </summary>
		private readonly Dictionary<int, List<string>> _rdsCollectinsApps = new Dictionary<int, List<string>>();
		private readonly Defer<IOffice365LicensesController> _office365LicensesController;

		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
		private readonly Defer<IReportsManager> _reportsManager;

		private readonly SecurityContext _securityContext;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		/// <summary>
		/// Filled by GenerateAdditionalReportSheetData before its rows call GetServiceLevel, which
		/// reads it.
		/// </summary>
		private ServiceLevel[] _serviceLevels;

		public QmthProgramReport(
			SecurityContext securityContext,
			Defer<IOrganizationController> organizationController,
			Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
			Defer<IReportsManager> reportsManager,
			Defer<IRemoteDesktopServicesController> remoteDesktopServicesController,
			Defer<IPackageController> packageController,
			Defer<IUserController> usersController,
			ITaskManager taskManager, Defer<IOffice365LicensesController> office365LicensesController)
		{

            _office365LicensesController = office365LicensesController;
            _securityContext = securityContext;
			_organizationController = organizationController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
			_reportsManager = reportsManager;
			_remoteDesktopServicesController = remoteDesktopServicesController;
			_packageController = packageController;
			_userController = usersController;
			_taskManager = taskManager;

			_excelReportGenerator = new ExcelReportGenerator();
			// All four formats use border 1; the three title formats share fill 2 and differ by
			// font and alignment.
			_styleIndexBigTitle = _excelReportGenerator.AddCellFormat(new CellFormat
			{
				FontId = 5,
				FillId = 2,
				BorderId = 1,
				Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Center },
				ApplyAlignment = true,
				ApplyBorder = true,
				ApplyFont = true,
				ApplyFill = true
			});
			_styleIndexMiddleTitle = _excelReportGenerator.AddCellFormat(new CellFormat
			{
				FontId = 6,
				FillId = 2,
				BorderId = 1,
				Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Center },
				ApplyAlignment = true,
				ApplyBorder = true,
				ApplyFont = true,
				ApplyFill = true
			});
			// Left, top and wrapped, so the long product headings on the heading row fit in their
			// narrow columns.
			_styleIndexSmallTitle = _excelReportGenerator.AddCellFormat(new CellFormat
			{
				FontId = 7,
				FillId = 2,
				BorderId = 1,
				Alignment =
					new Alignment
					{
						Horizontal = HorizontalAlignmentValues.Left,
						Vertical = VerticalAlignmentValues.Top,
						WrapText = true
					},
				ApplyAlignment = true,
				ApplyBorder = true,
				ApplyFont = true,
				ApplyFill = true
			});
			// Data cells: bordered and centred both ways, with fill 0.
			_styleIndexBorderedCell = _excelReportGenerator.AddCellFormat(new CellFormat
			{
				FontId = 1,
				FillId = 0,
				BorderId = 1,
				ApplyBorder = true,
				ApplyFont = true,
				ApplyFill = true,
				Alignment =
					new Alignment
					{
						Horizontal = HorizontalAlignmentValues.Center,
						Vertical = VerticalAlignmentValues.Center
					}
			});
		}

		/// <summary>
		/// Returns counts keyed by the tenant id string. Only users who are both RDS and Office 365
		/// users are inspected. Each of their licenses adds one to a product count when its offer
		/// has the matching resource group and at least one of the user's RDS apps matches that
		/// product's regex. Example: a user with two licenses that both qualify for Office, plus an
		/// app matching officeAppRegex, adds 2 to Office365ProPlusNumber. Tenants with no matching
		/// license get no entry.
		/// </summary>
		public Dictionary<string, ReportItem> QmthReportGenerate(int userId, string officeAppRegex, string projectAppRegex, string visioAppRegex)
		{
			var result = new Dictionary<string, ReportItem>();

			var orgsSettings = new Dictionary<int, OrganizationO365Settings>();

			int rdsUsersNumber = 0;
			int rdsUsersNumberWithO365 = 0;

			// Each report starts with fresh RDS application lists.
			_rdsCollectinsApps.Clear();

			_reportsManager.Value.ProcessUsersOfAllOrganizations(userId, user =>
			{
				_taskManager.InterruptionPoint();

				// Counts every RDS user, with or without Office 365, for the totals written to the
				// task log at the end.
				if (user.IsRDSUser)
					rdsUsersNumber++;
				if (user.IsO365Account && user.IsRDSUser)
				{

					var userRdsApps = GetUserRdsAvailableApps(user);
					rdsUsersNumberWithO365++;

					// Settings are fetched once per organization item and reused for its other
					// users; a null result is stored too, so it is not fetched again.
					if (!orgsSettings.ContainsKey(user.ItemId))
					{
						var o365Setings = _organizationController.Value.GetOrganizationO365Settings(user.ItemId);
						orgsSettings[user.ItemId] = o365Setings;
					}

					var orgO365Settings = orgsSettings[user.ItemId];

					// Users whose organization has no settings or no tenant id are skipped,
					// because the tenant string is the key of the result.
					var domain = orgO365Settings?.TenantId?.ToString("D");

					if (domain != null)
					{
						var allUserLicenses = _office365LicensesController.Value.GetLocalO365UserLicenses(user.ItemId, user.AccountId);
						foreach (var license in allUserLicenses)
						{
							_taskManager.InterruptionPoint();

							var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);

							// A null offer, or one without resource groups, adds nothing.
							if (offer?.ResourceGroups != null)
							{
								// The three product checks are independent, so one license can
								// count toward Office, Visio and Project at once.
								if (QualifiesForOffice(offer))
								{
									if (userRdsApps.Any(a => Regex.IsMatch(a, officeAppRegex)))
									{
										if (!result.ContainsKey(domain))
											result[domain] = new ReportItem();

										result[domain].Office365ProPlusNumber++;
									}
								}
								if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.VisioPro.ToString())))
								{
									if (userRdsApps.Any(a => Regex.IsMatch(a, visioAppRegex)))
									{
										if (!result.ContainsKey(domain))
											result[domain] = new ReportItem();

										result[domain].VisioProForOffice365Number++;
									}
								}
								if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.ProjectOnlineProf.ToString())))
								{
									if (userRdsApps.Any(a => Regex.IsMatch(a, projectAppRegex)))
									{
										if (!result.ContainsKey(domain))
											result[domain] = new ReportItem();

										result[domain].ProjectOnlineProfessionalNumber++;
									}
								}
							}
						}
					}
				}
			});

			// The totals go only to the task log, not into the returned dictionary.
			_taskManager.Write($"Total number of RDS Users = {rdsUsersNumber}");
			_taskManager.Write($"Total number of RDS Users with O365 = {rdsUsersNumberWithO365}");

			return result;
		}

		/// <summary>
		/// Lists Office 365 RDS users who can start at least one Office RDS application but hold no
		/// license whose offer qualifies for Office. Each listed user's full license array is
		/// returned through accountsLicenses, keyed by AccountId, so the additional sheet can show
		/// what they do hold. Users of organizations without a tenant id are left out.
		/// </summary>
		public List<OrganizationUser> GetAccountsWithoutCompliantLicenses(int userId, out Dictionary<int, O365UserLicense[]> accountsLicenses, string officeAppRegex)
		{
			var accountsWithoutCompliantLicensesLocal = new List<OrganizationUser>();
			var accountsLicensesLocal = new Dictionary<int, O365UserLicense[]>();

			var orgsSettings = new Dictionary<int, OrganizationO365Settings>();

			_reportsManager.Value.ProcessUsersOfAllOrganizations(userId, user =>
			{
				_taskManager.InterruptionPoint();

				if (user.IsO365Account && user.IsRDSUser)
				{

					// Check if at least 1 Office RDS application is available
					var userRdsApps = GetUserRdsAvailableApps(user);
					// All is true on an empty list, so a user with no RDS apps at all is skipped
					// too.
					if (userRdsApps.All(a => !Regex.IsMatch(a, officeAppRegex)))
						return;

					if (!orgsSettings.ContainsKey(user.ItemId))
					{
						var o365Setings = _organizationController.Value.GetOrganizationO365Settings(user.ItemId);
						orgsSettings[user.ItemId] = o365Setings;
					}

					var orgO365Settings = orgsSettings[user.ItemId];

					var domain = orgO365Settings?.TenantId?.ToString("D");

					if (domain != null)
					{
						var allUserLicenses = _office365LicensesController.Value.GetLocalO365UserLicenses(user.ItemId, user.AccountId);
						var hasValidLicense = false;
						foreach (var license in allUserLicenses)
						{
							_taskManager.InterruptionPoint();

							var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);

							// The flag only moves from false to true, so a single qualifying offer
							// among all licenses is enough.
							if (offer != null && QualifiesForOffice(offer))
							{
								hasValidLicense = true;
							}
						}

						if (!hasValidLicense)
						{
							accountsWithoutCompliantLicensesLocal.Add(user);
							// Stored even when the array is empty; that user's Licenses cell then
							// becomes an empty string.
							accountsLicensesLocal[user.AccountId] = allUserLicenses;
						}
					}
				}
			});

			accountsLicenses = accountsLicensesLocal;
			return accountsWithoutCompliantLicensesLocal;
		}

		/// <summary>
		/// True when the offer has a resource group named after either the
		/// Office365ProfessionalPlus or the SharePointOnline member, compared case-insensitively.
		/// When ResourceGroups is null, the ?. chain yields null and GetValueOrDefault turns it
		/// into false.
		/// </summary>
		internal static bool QualifiesForOffice(O365Offer offer)
		{
			return (offer.ResourceGroups?.Any(g => g.Name.EqualsCI(O365ResourceGroups.Office365ProfessionalPlus.ToString()) || g.Name.EqualsCI(O365ResourceGroups.SharePointOnline.ToString()))).GetValueOrDefault();
		}

		/// <summary>
		/// Loads one sheet built from the QmthReportGenerate result into the shared generator and
		/// returns the rendered bytes; SetReportData must come before Generate.
		/// </summary>
		public byte[] GetQmthReportExcelData(Dictionary<string, ReportItem> reportData)
		{
			_excelReportGenerator.SetReportData(GenerateReportData(reportData));
			var reportBytes = _excelReportGenerator.Generate();
			return reportBytes.ToArray();
		}

		/// <summary>
		/// Same sequence as above for the accounts from GetAccountsWithoutCompliantLicenses and
		/// their licenses.
		/// </summary>
		public byte[] GetAdditionalReportExcelData(List<OrganizationUser> accountsWithoutCompliantLicenses, Dictionary<int, O365UserLicense[]> accountsLicenses)
		{
			_excelReportGenerator.SetReportData(GenerateAdditionalReportData(accountsWithoutCompliantLicenses, accountsLicenses));
			var reportBytes = _excelReportGenerator.Generate();
			return reportBytes.ToArray();
		}

		/// <summary>
		/// Collects the distinct application names of every RDS collection in the user's
		/// organization that lists the user's UPN, compared case-insensitively. If fetching one
		/// collection's apps fails, the error is logged and no cache entry is written, so the next
		/// user of that collection retries the fetch. Any other failure is logged and the apps
		/// gathered so far are returned.
		/// </summary>
		private List<string> GetUserRdsAvailableApps(OrganizationUser user)
		{
			var apps = new List<string>();
			try
			{
				var rdsCollections = _remoteDesktopServicesController.Value.GetOrganizationRdsCollections(user.ItemId);

				foreach (var collection in rdsCollections)
				{
					if (_remoteDesktopServicesController.Value.GetRdsCollectionUsers(collection.Id).Any(u => u.UserPrincipalName.EqualsCI(user.UserPrincipalName)))
					{

						if (!_rdsCollectinsApps.ContainsKey(collection.Id))
						{
							try
							{
								_rdsCollectinsApps[collection.Id] = _remoteDesktopServicesController.Value.GetRemoteInstalledApplications(user.ItemId, collection.Name, collection.Id);
							}
							catch (Exception e)
							{
								_taskManager.WriteError(e, $"'{collection.Name}' '{user.UserPrincipalName}'");
							}
						}

						// TryGetValue covers a failed fetch above, which left no entry.
						if (_rdsCollectinsApps.TryGetValue(collection.Id, out var collectionApps))
							apps.AddRange(collectionApps);
					}
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e, "'" + user.UserPrincipalName + "'");
			}

			// Several collections can publish the same application, so duplicates are removed.
			return apps.Distinct().ToList();
		}

		private IEnumerable<ExcelSheetReportData> GenerateReportData(Dictionary<string, ReportItem> reportData)
		{
			var result = new List<ExcelSheetReportData>();
			var reportName = "QmthProgramMothlyReport";
			List<string> mergeFields;
			var columns = GenerateReportSheetData(reportData, out mergeFields);

			if (columns != null)
			{
				result.Add(new ExcelSheetReportData { Name = reportName, Columns = columns, MergeFields = mergeFields });
			}
			return result;
		}

		/// <summary>
		/// Lays out a form. The merge ranges put the title on row 2, the company name and month on
		/// row 4, the product headings on row 6 and one row per tenant from row 7. Each column gets
		/// exactly one cell per row, so all nine columns stay the same length; AddEmptyRow keeps
		/// this for blank rows.
		/// </summary>
		private IEnumerable<ExcelSheetColumn> GenerateReportSheetData(Dictionary<string, ReportItem> reportData, out List<string> mergeFields)
		{
			var brandingParameters = new BrandingPolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value);

			mergeFields = new List<string>
			{
				"B2:I2",
				"B4:C4",
				"D4:E4",
				"G4:H4",
				"E6:F6",
				"G6:H6"
			};

			var columnA = new ExcelSheetColumn { Name = "", Width = 5 };
			var columnB = new ExcelSheetColumn { Name = "", Width = 50 };
			var columnC = new ExcelSheetColumn { Name = "", Width = 20 };
			var columnD = new ExcelSheetColumn { Name = "", Width = 20 };
			var columnE = new ExcelSheetColumn { Name = "", Width = 20 };
			var columnF = new ExcelSheetColumn { Name = "", Width = 5 };
			var columnG = new ExcelSheetColumn { Name = "", Width = 5 };
			var columnH = new ExcelSheetColumn { Name = "", Width = 20 };
			var columnI = new ExcelSheetColumn { Name = "", Width = 20 };

			columnA.AddCell(string.Empty);
			columnB.AddCell("QMTH Program Monthly Reporting Form", _styleIndexBigTitle);
			// The " " cells carry the title style from B to I, and the range B2:I2 merges them
			// into one title.
			columnC.AddCell(" ", _styleIndexBigTitle);
			columnD.AddCell(" ", _styleIndexBigTitle);
			columnE.AddCell(" ", _styleIndexBigTitle);
			columnF.AddCell(" ", _styleIndexBigTitle);
			columnG.AddCell(" ", _styleIndexBigTitle);
			columnH.AddCell(" ", _styleIndexBigTitle);
			columnI.AddCell(" ", _styleIndexBigTitle);
			AddEmptyRow(columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnH, columnI);

			columnA.AddCell(string.Empty);
			columnB.AddCell("Company Name:", _styleIndexMiddleTitle);
			columnC.AddCell(" ", _styleIndexMiddleTitle);
			columnD.AddCell(brandingParameters.CompanyName, _styleIndexBorderedCell);
			columnE.AddCell(" ", _styleIndexBorderedCell);
			columnF.AddCell(string.Empty);
			columnG.AddCell("Month:", _styleIndexMiddleTitle);
			columnH.AddCell(" ", _styleIndexMiddleTitle);
			// Formatted in the current culture as the abbreviated month name and the four-digit
			// year.
			columnI.AddCell(DateTime.Today.ToString("MMM yyyy"), _styleIndexBorderedCell);
			AddEmptyRow(columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnH, columnI);

			columnA.AddCell(string.Empty);
			columnB.AddCell("Tenant ID:", _styleIndexSmallTitle);
			columnC.AddCell("Office 365 ProPlus", _styleIndexSmallTitle);
			columnD.AddCell("Visio Pro for Office 365", _styleIndexSmallTitle);
			columnE.AddCell("Project Online Professional", _styleIndexSmallTitle);
			columnF.AddCell(" ", _styleIndexSmallTitle);
			columnG.AddCell("Windows Virtualization Hosting for CSP Customer", _styleIndexSmallTitle);
			columnH.AddCell(" ", _styleIndexSmallTitle);
			columnI.AddCell("Windows Multitenant Hosting for VL Customers", _styleIndexSmallTitle);

			// First data row. The per-row merge ranges are built from this number. Example: with
			// two tenants, E7:F7, G7:H7, E8:F8 and G8:H8 are added.
			int row = 7;

			foreach (var pair in reportData)
			{
				columnA.AddCell(string.Empty);
				columnB.AddCell(pair.Key);
				// A zero count is written as an empty cell rather than 0.
				columnC.AddCell(pair.Value.Office365ProPlusNumber == 0 ? "" : pair.Value.Office365ProPlusNumber.ToString());
				columnD.AddCell(pair.Value.VisioProForOffice365Number == 0 ? "" : pair.Value.VisioProForOffice365Number.ToString());
				columnE.AddCell(pair.Value.ProjectOnlineProfessionalNumber == 0 ? "" : pair.Value.ProjectOnlineProfessionalNumber.ToString());
				columnF.AddCell(string.Empty);
				columnG.AddCell(string.Empty);
				columnH.AddCell(string.Empty);
				columnI.AddCell(string.Empty);

				mergeFields.Add($"E{row}:F{row}");
				mergeFields.Add($"G{row}:H{row}");

				row++;
			}

			return new List<ExcelSheetColumn>
			{
				columnA,
				columnB,
				columnC,
				columnD,
				columnE,
				columnF,
                columnG,
                columnH,
                columnI
			};
		}

		private IEnumerable<ExcelSheetReportData> GenerateAdditionalReportData(List<OrganizationUser> accountsWithoutCompliantLicenses, Dictionary<int, O365UserLicense[]> accountsLicenses)
		{
			var result = new List<ExcelSheetReportData>();
			var reportName = "Report";

			var columns = GenerateAdditionalReportSheetData(accountsWithoutCompliantLicenses, accountsLicenses);

			if (columns != null)
			{
				result.Add(new ExcelSheetReportData { Name = reportName, Columns = columns });
			}
			return result;
		}

		/// <summary>
		/// One row per account. The organization and its package owner are fetched once per
		/// organization item and reused. Licenses are joined with ';': the names "A" and "B" build
		/// "A;B;", which TrimEnd turns into "A;B", and an empty array gives "".
		/// </summary>
		private IEnumerable<ExcelSheetColumn> GenerateAdditionalReportSheetData(List<OrganizationUser> accountsWithoutCompliantLicenses, Dictionary<int, O365UserLicense[]> accountsLicenses)
		{
			// Loaded here because GetServiceLevel reads this field for each row.
			_serviceLevels = _organizationController.Value.GetSupportServiceLevels();

			var columnA = new ExcelSheetColumn { Name = "Customer", Width = 20 };
			var columnB = new ExcelSheetColumn { Name = "Organization", Width = 20 };
			var columnC = new ExcelSheetColumn { Name = "DisplayName", Width = 20 };
			var columnD = new ExcelSheetColumn { Name = "Email", Width = 50 };
			var columnE = new ExcelSheetColumn { Name = "Licenses", Width = 50 };
			var columnF = new ExcelSheetColumn { Name = "ServiceLevel", Width = 20 };
			var columnG = new ExcelSheetColumn { Name = "Location", Width = 20 };

			var packageOwners = new Dictionary<int, UserInfo>();
			var orgsCompany = new Dictionary<int, Providers.Base.HostedSolution.Organization>();

			foreach (var acc in accountsWithoutCompliantLicenses)
			{
				if (!orgsCompany.ContainsKey(acc.ItemId))
				{
					var org = _organizationController.Value.GetOrganization(acc.ItemId);
					orgsCompany[acc.ItemId] = org;

					// Both dictionaries are filled in the same block, so every item in orgsCompany
					// also has an owner entry.
					if (!packageOwners.ContainsKey(acc.ItemId))
					{
						var owner = _packageController.Value.GetPackageOwner(org.PackageId);
						packageOwners[acc.ItemId] = owner;
					}
				}

				columnA.AddCell(packageOwners[acc.ItemId].CompanyName);
				columnB.AddCell(orgsCompany[acc.ItemId].Name);
				columnC.AddCell(acc.DisplayName);
				columnD.AddCell(acc.PrimaryEmailAddress);
				// accountsLicenses must hold every listed AccountId;
				// GetAccountsWithoutCompliantLicenses adds the account and its licenses together.
				columnE.AddCell(accountsLicenses[acc.AccountId].Aggregate("", (s, license) => s + license.Name + ";").TrimEnd(';'));
				columnF.AddCell(GetServiceLevel(acc.LevelId).LevelName);
				columnG.AddCell(acc.OrganizationLocationName);
			}

			return new List<ExcelSheetColumn>
			{
				columnA,
				columnB,
				columnC,
                columnD,
                columnE,
                columnF,
                columnG
			};
		}

		/// <summary>
		/// Returns the first service level with the given id. When none matches, it returns a level
		/// with an empty name and description, so the sheet shows a blank cell. _serviceLevels must
		/// be loaded before the call.
		/// </summary>
		protected ServiceLevel GetServiceLevel(int levelId)
		{
			return
				_serviceLevels.Where(x => x.LevelId == levelId)
					.DefaultIfEmpty(new ServiceLevel { LevelName = "", LevelDescription = "" })
					.FirstOrDefault();
		}

		/// <summary>
		/// Appends one empty cell to each of the nine columns so they move to the next row
		/// together.
		/// </summary>
		private void AddEmptyRow(ExcelSheetColumn columnA, ExcelSheetColumn columnB, ExcelSheetColumn columnC, ExcelSheetColumn columnD, ExcelSheetColumn columnE, ExcelSheetColumn columnF, ExcelSheetColumn columnG, ExcelSheetColumn columnH, ExcelSheetColumn columnI)
		{
			columnA.AddCell(string.Empty);
			columnB.AddCell(string.Empty);
			columnC.AddCell(string.Empty);
			columnD.AddCell(string.Empty);
			columnE.AddCell(string.Empty);
			columnF.AddCell(string.Empty);
			columnG.AddCell(string.Empty);
			columnH.AddCell(string.Empty);
			columnI.AddCell(string.Empty);
		}

		/// <summary>
		/// Per-tenant counts; each counter goes up once for each matching license, not once per
		/// user.
		/// </summary>
		public class ReportItem
		{
			public int Office365ProPlusNumber { get; set; }
			public int VisioProForOffice365Number { get; set; }
			public int ProjectOnlineProfessionalNumber { get; set; }
		}
	}
}
