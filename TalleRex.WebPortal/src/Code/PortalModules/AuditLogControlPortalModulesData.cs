/*
 * Fetches a page of audit log rows by invoking a data-table class through reflection, then
 * rewrites the text in cell indexes 5 and 6 into readable titles. Source names in plain text items
 * and task names inside modal link items are translated through shared localized strings, falling
 * back to the raw value. The raw source text is remembered so that later task lookups can build
 * their combined key. The page object is changed in place and the same reference is returned.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Web;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class AuditLogControlPortalModulesData: BasePortalModulesData
    {
        private readonly string _getMethodName = "GetAuditLogRecordsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public AuditLogControlPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.AuditLogControlDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetAuditLogRecordsPaged(AuditLogControlFilter filter)
        {
            object[] invokeParams = { filter };
            // Exceptions raised inside the target method arrive wrapped in
            // TargetInvocationException.
            var result = GetMethod.Invoke(ClassObject, invokeParams);

            return AuditLogTidy((PageDataTableModel) result);

        }


        private PageDataTableModel AuditLogTidy(PageDataTableModel indata)
        {
            // Title casing follows the culture of the current request thread, so the output can
            // differ between cultures.
            TextInfo textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
            // This is declared outside the loops, so it keeps the raw text of the last text item
            // processed, even one from an earlier row, and it is empty before the first such item.
            string source = string.Empty;
            foreach (var row in indata.Rows)
            {
                for (int i = 0; i < row.Cells.Count; i++)
                {

                    // Only cell indexes 5 and 6 are touched; the loop bound means rows with five
                    // or fewer cells are left as they are.
                    if (i == 5 || i == 6)
                    {
                        foreach (var item in row.Cells[i].Items)
                        {
                            // Matching is on the simple type name, so items of any other type,
                            // including derived types, fall through unchanged.
                            switch (item.GetType().Name)
                            {
                                case "PageDataTableTextCellItem":
                                    var textitem = (PageDataTableTextCellItem) item;

                                    // The raw text is saved before it is overwritten, because the
                                    // task key needs the untranslated source name.
                                    source = textitem.Text;
                                    // Example: raw "FOO_BAR" with no translation becomes
                                    // "foo_bar", then "foo bar", then "Foo Bar". Lowercasing first
                                    // matters because ToTitleCase leaves words that are all
                                    // uppercase as they are.
                                    textitem.Text =
                                           textInfo.ToTitleCase(
                                               GetAuditLogSourceName(textitem.Text).ToLower().Replace("_", " "));

                                    break;
                                case "PageDataTableModalLinkCellItem":

                                    var itemlist = (item as PageDataTableModalLinkCellItem);
                                    if (itemlist.Items.Count > 0)
                                    {
                                        foreach (var subitem in itemlist.Items)
                                        {
                                            // The check is exact type equality, so only plain text
                                            // items inside the link are rewritten.
                                            if (subitem.GetType() == typeof(PageDataTableTextCellItem))
                                            {
                                                var txtitem = (subitem as PageDataTableTextCellItem);
                                                // Looks up "AuditLogTask." + source + "_" + task and
                                                // formats the result the same way as the source
                                                // name. When the lookup yields null, the raw task
                                                // text is used.
                                                txtitem.Text = textInfo.ToTitleCase(
                                                    GetAuditLogTaskName(source,txtitem.Text).ToLower().Replace("_", " "));
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            return indata;
        }


        private string GetAuditLogSourceName(string sourceName)
        {
            var translate = GetSharedLocalizedString("TalleRex", "AuditLogSource." + sourceName);
            return translate ?? sourceName;
        }

        private string GetAuditLogTaskName(string sourceName, string taskName)
        {
            var translate = GetSharedLocalizedString("TalleRex", "AuditLogTask." + sourceName + "_" + taskName);
            return translate ?? taskName;
        }

        private string GetSharedLocalizedString(string moduleName, string resourceKey)
        {
            return PortalUtils.GetSharedLocalizedString(moduleName, resourceKey);
        }
    }
}
