/*
 * Describes one data table column. Its settings are serialized to JSON under the DataMember names,
 * and its CSS classes are derived from the display flags. Attributes builds the value of a
 * data-bind attribute from PropertyName and Sorted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace TalleRex.Portal.SkinControls.CynedexDataTableElements
{
    /// <summary>
    /// Column model needs annotation to be serialized
    /// </summary>
    [DataContract]
    public class Column : CynedexDataContentControlField
    {
        /// <summary>
        /// This property has no DataMember attribute, so Json leaves it out; under DataContract,
        /// Json.NET serializes only members that carry DataMember.
        /// </summary>
        public bool IsDefaultSortColumn { get; set; }

        [DataMember(Name = "cssClass")]
        public override string CssClass { get; set; }

        [DataMember(Name = "hideFromPhone")]
        public bool HideFromPhone { get; set; }

        [DataMember(Name = "hideFromTablet")]
        public bool HideFromTablet { get; set; }

        [DataMember(Name = "hideFromSmallDesktop")]
        public bool HideFromSmallDesktop { get; set; }

        [DataMember(Name = "propertyName")]
        public string PropertyName { get; set; }

        [DataMember(Name = "sorted")]
        public bool Sorted { get; set; }

        [DataMember(Name = "expand")]
        public bool Expand { get; set; }

        [DataMember(Name = "checked")]
        public bool Checked { get; set; }

        [DataMember(Name = "checkedPropertyName")]
        public string CheckedPropertyName { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "showColumnFilter")]
        public bool ShowColumnFilter { get; set; }

        [DataMember(Name = "columnFilterName")]
        public string ColumnFilterName { get; set; }

        [DataMember(Name = "columnFilterType")]
        public string ColumnFilterType { get; set; }

        [DataMember(Name = "columnFilterPlaceHolder")]
        public string ColumnFilterPlaceHolder { get; set; }

        /// <summary>
        /// Overridden only to serialize as "visibleColumn"; the base constructor sets it to true.
        /// </summary>
        [DataMember(Name = "visibleColumn")]
        public override bool Visible { get; set; }

        /// <summary>
        /// Overridden only so the computed class string is included in the JSON.
        /// </summary>
        [DataMember(Name = "calculatedCssClass")]
        public override string CalculatedCssClass
        {
            get { return base.CalculatedCssClass; }
        }

        /// <summary>
        /// Flags are appended in a fixed order; for example, Expand plus HideFromPhone with no
        /// CssClass gives "column", "expand", "hidden-xs".
        /// </summary>
        protected override IEnumerable<string> GetBaseCssClass()
        {
            var cssClassList = new List<string>() { "column" };
            if (!string.IsNullOrEmpty(CssClass))
                cssClassList.Add(CssClass);

            if (Expand)
                cssClassList.Add("expand");
            if (HideFromPhone)
                cssClassList.Add("hidden-xs");
            if (HideFromTablet)
                cssClassList.Add("hidden-sm");
            if (HideFromSmallDesktop)
                cssClassList.Add("hidden-md");
            if (Sorted)
                cssClassList.Add("sorting");

            return cssClassList;
        }

        public Dictionary<string, string> Attributes
        {
            get
            {
                var dataBindsDictionary = new Dictionary<string, string>();
                // The builder is never empty after this line, so the Length checks below always
                // add a separator.
                var dataBinds = new StringBuilder(string.Format("css: getSortColumnClass('{0}')", PropertyName));

                // Sorting requires PropertyName; Sorted with an empty or null name throws. For
                // "Name", the result is "css: getSortColumnClass('Name'), click:sort.bind($data,
                // 'Name'), visible: getColumn('Name').visible".
                if (Sorted)
                {
                    if (string.IsNullOrEmpty(PropertyName))
                    {
                        throw new System.NullReferenceException("PropertyName is required for sorting");
                    }

                    if (dataBinds.Length > 0)
                        dataBinds.Append(", ");

                    dataBinds.Append(string.Format("click:sort.bind($data, '{0}')", PropertyName));
                }

                // PropertyName is inserted verbatim between single quotes.
                if (!string.IsNullOrEmpty(PropertyName))
                {
                    if (dataBinds.Length > 0)
                        dataBinds.Append(", ");

                    dataBinds.Append(string.Format("visible: getColumn('{0}').visible", PropertyName));
                }
                dataBindsDictionary.Add("data-bind", dataBinds.ToString());

                return dataBindsDictionary;

            }
        }

        /// <summary>
        /// Produces indented JSON of the DataMember properties, for example "propertyName",
        /// "visibleColumn" and "calculatedCssClass".
        /// </summary>
        public string Json
        {
            get
            {
                var jsonSettings = new JsonSerializerSettings();

                return JsonConvert.SerializeObject(this, Formatting.Indented, jsonSettings);
            }

        }
    }
}
