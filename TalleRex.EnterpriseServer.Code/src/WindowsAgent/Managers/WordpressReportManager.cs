/*
 * Turns a list of WordPress site records into spreadsheet columns, one block of rows per site.
 * GenerateReportExcelData first builds a fixed set of named columns. FillData then walks the sites
 * and appends rows through AddRow, which adds one value to every column. Each block holds a site
 * row, continuation rows for further plugins that have updates available, and a blank separator
 * row. An empty list skips this path and returns only a notice column.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;

public class WordpressReportManager : ReportManager
{
    /// <summary>
    /// Source records, read by the empty check in GenerateReportExcelData and by FillData.
    /// </summary>
    private readonly List<WordpressInfo> _wordpressInfos;
    private readonly ITaskManager _taskManager;

    public WordpressReportManager(List<WordpressInfo> wordpressInfos, ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _wordpressInfos = wordpressInfos;
        // CreateReportColumns replaces this dictionary with a new one, so each
        // GenerateReportExcelData call starts from empty columns rather than appending to the
        // previous result.
        Columns = [];
    }

    private List<Dictionary<string, PropertyValue>> WordpressProperiesDictionaries { get; }

    public override IEnumerable<global::TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn> GenerateReportExcelData()
    {
        // With no sites, the result is a single column whose header text is the notice, and no
        // data columns are built.
        if (!_wordpressInfos.Any())
        {
            var result = CreateExcelSheetColumn("Wordpress reports data not available", 20);
            return [result];
        }

        // Columns must exist before FillData runs, because AddRow indexes them by key.
        CreateReportColumns();
        FillData();
        return Columns.Select(c => c.Value).ToList();
    }

    protected override void CreateReportColumns()
    {
        // Keys here must match the names AddRow writes to, or AddRow throws on the missing key.
        Columns = new Dictionary<string, ExcelSheetColumn>
        {
            { "UserName", CreateExcelSheetColumn("Username", 20) },
            { "SiteName", CreateExcelSheetColumn("Site Name", 25) },
            { "WordpressVersion", CreateExcelSheetColumn("Wordpress Version", 25) },
            {
                "PhpVersion",
                CreateExcelSheetColumn("PHP Version", 20,
                    DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            },
            { "WebServerName", CreateExcelSheetColumn("Web Server Name", 25) },
            { "DbServerName", CreateExcelSheetColumn("DB Server Name", 25) },
            { "DbName", CreateExcelSheetColumn("DB Name", 20) },
            { "Empty", CreateExcelSheetColumn("", 25) },
            { "Name", CreateExcelSheetColumn("Plugin Name", 25) },
            { "Status", CreateExcelSheetColumn("Status", 25) },
            { "Update", CreateExcelSheetColumn("Update Available", 20) },
            {
                "Version",
                CreateExcelSheetColumn("Version", 20, DocumentFormat.OpenXml.Spreadsheet.CellValues.String)
            }
         };
    }

    /// <summary>
    /// Appends one spreadsheet row by adding exactly one value to each of the twelve columns, in
    /// the same order as the parameters; the spacer column always gets an empty string.
    /// </summary>
    private void AddRow(string username, string siteName, string wordpressVersion, string phpVersion, string webServerName, string dbServerName, string dbName, string name, string status, string update, string version)
    {
        Columns["UserName"].Values.Add(username);
        Columns["SiteName"].Values.Add(siteName);
        Columns["WordpressVersion"].Values.Add(wordpressVersion);
        Columns["PhpVersion"].Values.Add(phpVersion);
        Columns["WebServerName"].Values.Add(webServerName);
        Columns["DbServerName"].Values.Add(dbServerName);
        Columns["DbName"].Values.Add(dbName);
        Columns["Empty"].Values.Add("");
        Columns["Name"].Values.Add(name);
        Columns["Status"].Values.Add(status);
        Columns["Update"].Values.Add(update);
        Columns["Version"].Values.Add(version);
    }

    /// <summary>
    /// The version cell compares Version and LatestVersion with ordinal string equality: "6.4"
    /// against "6.4" gives "6.4 (Up to date)", while "6.4" against "6.5" gives "6.4 (Latest
    /// version: 6.5)".
    /// </summary>
    protected override void FillData()
    {
        foreach (var wpInfo in _wordpressInfos)
        {
            // Only plugins whose Update is "Available" (any case) are listed; other plugins never
            // appear in the report.
            var availablePlugins = wpInfo.Plugins.Where(p => p.Update.Equals("Available", StringComparison.OrdinalIgnoreCase)).ToArray();
            // The first row carries the site details plus the first available plugin, or blank
            // plugin cells when none is available.
            AddRow(wpInfo.UserName, wpInfo.SiteName,
                wpInfo.Version + (wpInfo.Version == wpInfo.LatestVersion ? " (Up to date)" : " (Latest version: " + wpInfo.LatestVersion + ")"),
                wpInfo.PhpVersion,
                wpInfo.WebServerName, wpInfo.DbServerName, wpInfo.DbName,
                availablePlugins.Count() > 0 ? availablePlugins[0].Name : "",
                availablePlugins.Count() > 0 ? availablePlugins[0].Status : "",
                availablePlugins.Count() > 0 ? availablePlugins[0].Update : "",
                availablePlugins.Count() > 0 ? availablePlugins[0].Version : ""
            );

            // Example: a site with three available plugins produces four rows: the site row with
            // plugin one, two continuation rows and the blank separator.
            if (availablePlugins.Count() > 1)
            {
                // Further plugins get rows with blank site cells, so they read as continuations of
                // the site above.
                for (var i = 1; i < availablePlugins.Count(); i++)
                {
                    var wpPlugin = availablePlugins[i];
                    // The seven site cells are blank, and only the plugin cells carry values.
                    AddRow("", "", "", "", "", "", "",
                        wpPlugin.Name, wpPlugin.Status, wpPlugin.Update, wpPlugin.Version);

                }
            }
            // A fully blank row separates sites; every AddRow call adds one value to each column,
            // keeping them equal length.
            AddRow("", "", "", "", "", "", "", "", "", "", "");
           
        }
    }
}
