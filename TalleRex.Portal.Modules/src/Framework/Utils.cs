using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.Portal
{
    /// <summary>
    /// The modules' small helpers: lenient parsing of posted values (a malformed value gives the default),
    /// list controls filled from and read back into enums, the ids of the checked rows of a grid, quota checks.
    /// </summary>
    public static class Utils
    {
        public static int ParseInt(string value, int defaultValue = 0)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static bool ParseBool(string value, bool defaultValue)
        {
            bool result;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        public static Guid ParseGuid(string value, Guid defaultValue)
        {
            Guid result;
            return Guid.TryParse(value, out result) ? result : defaultValue;
        }

        public static decimal ParseDecimal(string value, decimal defaultValue)
        {
            decimal result;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out result)
                || decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>The parts of the text between any of the separators, empty parts left out.</summary>
        public static string[] ParseDelimitedString(string value, params char[] separators)
        {
            return string.IsNullOrEmpty(value) ? new string[0] : value.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The choices of a list parameter as the schedule task editors keep them in its default value:
        /// "text=value" pairs separated by ';' (a choice without '=' is its own value).
        /// </summary>
        public static List<KeyValuePair<string, string>> ParseGroup(string value)
        {
            var result = new List<KeyValuePair<string, string>>();
            foreach (var item in ParseDelimitedString(value, ';'))
            {
                var i = item.IndexOf('=');
                result.Add(i < 0 ? new KeyValuePair<string, string>(item.Trim(), item.Trim())
                    : new KeyValuePair<string, string>(item.Substring(0, i).Trim(), item.Substring(i + 1).Trim()));
            }
            return result;
        }

        /// <summary>
        /// The organization the page is about (ItemID of the request); its space (the SpaceID that the organization's
        /// links carry) is handed out, as the top menu takes it for the organization menu's links.
        /// </summary>
        public static int GetCurrentOrgId(out int packageId)
        {
            packageId = PanelSecurity.PackageId;
            return PanelRequest.ItemID;
        }

        public static int GetCurrentPackageId() => PanelSecurity.PackageId;

        /// <summary>A quota is on when the space's plan holds it with an allocation other than 0 (-1 is unlimited).</summary>
        public static bool CheckQouta(string quotaName, PackageContext cntx)
        {
            QuotaValueInfo quota;
            return cntx?.Quotas != null && cntx.Quotas.TryGetValue(quotaName, out quota) && quota.QuotaAllocatedValue != 0;
        }

        /// <summary>The text of the value's [Description], else its name.</summary>
        public static string GetEnumDescription(Enum value)
        {
            if (value == null) return null;
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>One item per member of the enum: its description as the text, its name as the value.</summary>
        public static void FillListControl(ListItemCollection items, Type enumType)
        {
            foreach (Enum value in Enum.GetValues(enumType))
                items.Add(new ListItem(GetEnumDescription(value), value.ToString()));
        }

        public static T GetSelectedListValue<T>(ListControl list) where T : struct
        {
            T result;
            return Enum.TryParse(list.SelectedValue, true, out result) ? result : default(T);
        }

        /// <summary>Selects the item whose value is the value's text, and tells whether one was; nothing is selected when none is.</summary>
        public static bool SelectListItem(ListControl list, object value, bool ignoreCase = true)
        {
            list.ClearSelection();
            if (value == null) return false;
            var text = value.ToString();
            var item = list.Items.Cast<ListItem>().FirstOrDefault(i => string.Equals(i.Value, text, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
            if (item != null) item.Selected = true;
            return item != null;
        }

        /// <summary>
        /// The values of the checked boxes posted under checkboxName; with storageFieldName, the ids kept in that
        /// hidden field (comma-separated, e.g. across grid pages) are added.
        /// </summary>
        public static List<T> GetCheckboxValuesFromRequestCollection<T>(NameValueCollection form, string checkboxName, string storageFieldName = null)
        {
            var values = new List<string>();
            var posted = form?[checkboxName];
            if (!string.IsNullOrEmpty(posted)) values.AddRange(posted.Split(','));
            var stored = storageFieldName == null ? null : form?[storageFieldName];
            if (!string.IsNullOrEmpty(stored)) values.AddRange(stored.Split(','));
            return values.Select(v => v.Trim()).Where(v => v.Length > 0).Distinct().Select(v => (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>The data keys of the rows whose check box (ID checkboxName) is checked.</summary>
        public static List<T> GetCheckboxValuesFromGrid<T>(GridView grid, string checkboxName)
        {
            var result = new List<T>();
            foreach (GridViewRow row in grid.Rows)
            {
                var box = row.FindControl(checkboxName) as CheckBox;
                if (box != null && box.Checked && grid.DataKeys.Count > row.RowIndex)
                    result.Add((T)Convert.ChangeType(grid.DataKeys[row.RowIndex].Value, typeof(T), CultureInfo.InvariantCulture));
            }
            return result;
        }

        public static Control FindControlRecursive(Control root, string id)
        {
            if (root == null) return null;
            if (root.ID == id) return root;
            foreach (Control child in root.Controls)
            {
                var found = FindControlRecursive(child, id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// An error code that carries the server's exception text ("CODE: text" or "...---> text") becomes that text.
        /// </summary>
        public static string ExtractMessageFromServerError(string error)
        {
            if (string.IsNullOrEmpty(error)) return error;
            var arrow = error.LastIndexOf("--->", StringComparison.Ordinal);
            if (arrow >= 0) error = error.Substring(arrow + 4);
            var colon = error.IndexOf(':');
            return (colon >= 0 ? error.Substring(colon + 1) : error).Trim();
        }
    }
}
