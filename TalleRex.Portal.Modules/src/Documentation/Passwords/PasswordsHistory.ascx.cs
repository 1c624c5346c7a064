/*
 * Shows the version history of one password in a data table. Page_Load points the table at a
 * handler URL that carries LinkedItemId as PasswordId. The static GetPasswordsHistoryDataSource
 * builds one row per version, with status and validity dates. Each row's show link passes
 * "id|version", which GetValue splits to return that version's value.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;

using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;


namespace TalleRex.Portal.Documentation.Passwords
{
    public class PasswordsHistory : TalleRexDocumentationModule
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected PasswordsLogTabs tabs;
        protected SimpleMessageBox messageBox;
        protected CynedexDataTable PasswordsHistoryDataTable;
        protected Localize locTitle;
        protected Label lblPassword;
        protected TextBox txtPassword;

        #region Protected methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // The URL is assigned before the access check, so it is set even when an error is
            // shown.
            PasswordsHistoryDataTable.ApiUrl = $"DataTableHandler.ashx?callMethod=Passwords.GetPasswordsHistoryDataSource&PasswordId={LinkedItemId}";

            string error = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(error)) { messageBox.ShowErrorMessage(error); return; }

            if (!IsPostBack) { }
        }

        #endregion

        #region webMethods

        public static PageDataTableModel GetPasswordsHistoryDataSource(HttpContext arg)
        {
            // int.Parse throws if PasswordId is missing or not numeric.
            int id = int.Parse(arg.Request["PasswordId"]);
            var filter = UsersHelperStatic.RestorePageSize<SortedPageDataTableFilter>(PageDataTableFilter.Bind<SortedPageDataTableFilter>(arg));
            var entries = ES.Services.Passwords.GetPasswordsHistory(id);
            // A null history yields a null result rather than an empty page.
            if (entries == null)
                return null;
            // Apply gets both the row builder and a predicate. A row is kept when the query is
            // empty or the version contains it case-insensitively, so query "ab" matches version
            // "1AB2".
            return SortedPageDataTableFilterHelper.Apply(entries, filter, o =>
            {
                var row = new PageDataTableRowModel();

                var cells = new System.Collections.Generic.List<PageDataTableCellModel>();
                cells.Add(new DataTableHelper().AddText(o.Version).Build());
                // A null Enabled gives an empty cell, true gives "Enabled", and false gives
                // "Disabled".
                cells.Add(new DataTableHelper().AddText(o.Enabled == null ? "" : (bool)o.Enabled ? "Enabled" : "Disabled").Build());
                // Dates are converted to the server's local time and formatted in the current
                // culture; a null date gives an empty cell.
                cells.Add(new DataTableHelper().AddText(o.NotBefore == null ? "" : ((DateTime)o.NotBefore).ToLocalTime().ToString(CultureInfo.CurrentCulture)).Build());
                cells.Add(new DataTableHelper().AddText(o.Expires == null ? "" : ((DateTime)o.Expires).ToLocalTime().ToString(CultureInfo.CurrentCulture)).Build());

                // buttons column
                cells.Add(new DataTableHelper().AddJsLink(link => link
                    .WithJsFunc("showPassword", string.Format("{0}|{1}", id, o.Version))
                    .WithText(PortalUtils.GetSharedLocalizedString("TalleRex", "ShowPassword.Text"))).Build());

                row.Cells = cells;
                return row;
            }, o => string.IsNullOrEmpty(filter.Query) || o.Version.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        internal static object GetValue(HttpContext arg)
        {
            var parameter = arg.Request["Id"];
            // Given "42|v1", the id is 42 and the version is "v1". A missing '|' makes index 1
            // throw, and any text after a second '|' is dropped.
            var id = int.Parse(parameter.Split('|')[0]);
            var versionId = parameter.Split('|')[1];
            return new
            {
                Value = ES.Services.Passwords.GetPasswordValueByIdVersion(id, versionId)
            };
        }
        #endregion
    }
}
