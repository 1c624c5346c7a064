/*
 * Sets up a data table whose rows are loaded in the browser by the embedded CynedexDataTable
 * script from ApiUrl. The server builds only the surrounding structure from the declarative
 * Template: header cells, an optional check-all box, the title, filter panels and action buttons.
 * On every load, OnLoad first raises RowCommand for any command the client script left in a hidden
 * field. It then rebuilds those dynamic controls, because controls added in code are not recreated
 * automatically on postback. Action elements carry data-mspctable-* attributes that tell the
 * client script which API to call and whether to reload the table.
 */
using TalleRex.Portal.SkinControls.CynedexDataTableElements;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

[assembly: WebResource("TalleRex.Portal.Scripts.CynedexDataTable.js", "application/javascript")]

namespace TalleRex.Portal.SkinControls
{
	[ParseChildren(true, "Template")]
	[PersistChildren(false)]
	public partial class CynedexDataTable : UserControl
	{
		private Template _template;

		/// <summary>
		/// Returns the PropertyName of a column marked IsDefaultSortColumn that is also Sorted and
		/// has a PropertyName. Failing that, it returns the first Sorted column that has a
		/// PropertyName, and otherwise "". For example, with A (Sorted, "Name") and B
		/// (IsDefaultSortColumn but not Sorted), the result is "Name".
		/// </summary>
		public string DefaulSortColumn
		{
			get
			{
				if (Template == null || Template.Columns == null)
				{
					return string.Empty;
				}

				TalleRex.Portal.SkinControls.CynedexDataTableElements.Column column = null;
				if (Template.Columns.Any(x => x.IsDefaultSortColumn))
				{
					column = Template.Columns.FirstOrDefault(x => x.IsDefaultSortColumn && x.Sorted && !string.IsNullOrEmpty(x.PropertyName));
				}
				if (column != null && !string.IsNullOrEmpty(column.PropertyName))
				{
					return column.PropertyName;
				}

				column = Template.Columns.FirstOrDefault(x => x.Sorted && !string.IsNullOrEmpty(x.PropertyName));
				return (column == null ? "" : column.PropertyName);
			}
		}
		public string Name { get; set; }
		public string CssClass { get; set; }
		public string ApiUrl
		{
			get
			{
				// The value is kept in ViewState so that it survives postbacks. Reading it before
				// any value has been set throws, because the lookup then returns null.
				return this.ViewState["ApiUrl"].ToString();
			}
			set
			{
				this.ViewState["ApiUrl"] = value;
			}
		}
		public bool HideFilter { get; set; }
		public string OnRowLoad { get; set; }
		public int? AutoReloadAfter { get; set; }
		public bool HideTitle { get; set; }
		public bool HideHeaders { get; set; }
		public bool HideFooter { get; set; }
		public bool HideActions { get; set; }

		#region RowCommand

		/// <summary>
		/// Handlers are stored in the control's Events list under this key rather than in a field.
		/// </summary>
		private static readonly object EventRowCommandKey = new object();

		[
		Category("Default"),
		DefaultValue(null),
		MergableProperty(false),
		Description("CynedexDataTable_Template"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Template Template
		{
			// An empty Template is created on first access, so this property never returns null.
			get
			{
				if (_template == null)
				{
					_template = new Template();
				}
				return _template;
			}
		}

		[
		Category("Action"),
		Description("Raised when the user clicks the button.")
		]
		public event CynedexDataEventHandler RowCommand
		{
			add
			{
				Events.AddHandler(EventRowCommandKey, value);
			}
			remove
			{
				Events.RemoveHandler(EventRowCommandKey, value);
			}
		}

		#endregion

		/// <summary>
		/// RowCommand is raised before the Configure steps and before base.OnLoad raises Load.
		/// Handlers must therefore be attached before this control loads, for example in markup or
		/// in the page's own load.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			CheckRowCommand();
			ConfigureTable();
			ConfigureTitle();
			ConfigureActions();
			ConfigureFilterColumn();
			RegisterScripts();
			base.OnLoad(e);
		}

		private void CheckRowCommand()
		{
			// The posted form value is preferred over the field's current Value, and the lookup is
			// skipped when the hidden field has no UniqueID.
			var value = (!string.IsNullOrEmpty(CynedexDataTableComand?.UniqueID)) ? (Request[CynedexDataTableComand?.UniqueID] ?? CynedexDataTableComand?.Value) : CynedexDataTableComand?.Value;
			if (!string.IsNullOrEmpty(value))
			{
				// For "Comand=Delete;Argument=42", the command is "Delete" and the argument is
				// "42". A value that does not match yields two empty strings, and the event is
				// still raised.
				Match match = Regex.Match(value, "Comand=*(.*);Argument=*(.*)");
				var comand = match.Groups[1].Value;
				var argument = match.Groups[2].Value;
				var rowCommand = ((CynedexDataEventHandler)Events[EventRowCommandKey]);
				if (rowCommand != null)
				{
					rowCommand(this, new CommandEventArgs(comand, argument));
				}

				// Clearing the field means the same command is not raised again on the next
				// postback.
				CynedexDataTableComand.Value = string.Empty;
			}
		}

		private void RegisterScripts()
		{

			// These keys match the ones used by the CKEditor control, so a page that hosts both
			// gets each shared library only once.
			Page.ClientScript.RegisterClientScriptInclude("touch-punch", ResolveUrl("~/Scripts/plugin/jquery-touch/jquery.ui.touch-punch.min.js"));
			Page.ClientScript.RegisterClientScriptInclude("jarvis_widget", ResolveUrl("~/Scripts/smartwidgets/jarvis.widget.min.js"));
			Page.ClientScript.RegisterClientScriptInclude("pagination", ResolveUrl("~/Scripts/pagination.js"));
			Page.ClientScript.RegisterClientScriptInclude("knockout", ResolveUrl("~/Scripts/knockout-3.4.0.js"));
			string scriptUrl = Page.ClientScript.GetWebResourceUrl(typeof(CynedexDataTable), "TalleRex.Portal.Scripts.CynedexDataTable.js");
			Page.ClientScript.RegisterClientScriptInclude("cynedex-data-table", scriptUrl);
		}

		private void ConfigureTable()
		{
			if (dataTableHeader == null || Template == null || Template.Columns == null)
			{
				return;
			}

			dataTableHeader.TableSection = TableRowSection.TableHeader;
			// Only visible columns get a header cell, and the column's Attributes are copied onto
			// the cell first.
			Template.Columns.ToList().ForEach(x =>
			{
				if (x.Visible)
				{
					TableHeaderCell headerCell = new TableHeaderCell();

					foreach (var attribute in x.Attributes.ToList())
					{
						headerCell.Attributes.Add(attribute.Key, attribute.Value);
					}

					// The checkbox's knockout binding calls $root.checkAll, which the client-side
					// view model supplies.
					if (x.Checked)
					{
						HtmlGenericControl spanElement = new HtmlGenericControl("span");
						spanElement.Attributes.Add("class", "smart-form");
						HtmlGenericControl label = new HtmlGenericControl("label");
						label.Attributes.Add("class", "checkbox inline");
						spanElement.Controls.Add(label);
						HtmlInputCheckBox checkBox = new HtmlInputCheckBox();
						checkBox.Attributes.Add("data-bind", "event: { change: $root.checkAll }, checked: false");
						label.Controls.Add(checkBox);
						label.Controls.Add(new HtmlGenericControl("i"));
						headerCell.Controls.Add(spanElement);
					}

					headerCell.CssClass = x.CalculatedCssClass;
					if (x.Content != null)
					{
						x.Content.InstantiateIn(headerCell);
					}

					dataTableHeader.Cells.Add(headerCell);
				}
			});
		}

		private void ConfigureTitle()
		{
			if (PanelHeader != null && Template != null && Template.Title != null && Template.Title.Visible)
			{
				PanelHeader.Attributes.Add("class", Template.Title.CalculatedCssClass);
				Template.Title.Content.InstantiateIn(PanelHeader);
			}
		}

		private void ConfigureFilterColumn()
		{
			if (FilterColumnPanel != null)
			{
				if (Template?.FilterColumn != null)
				{
					FilterColumnPanel.Attributes.Add("class", Template.FilterColumn.CalculatedCssClass);
					Template.FilterColumn.Content.InstantiateIn(FilterColumnPanel);
				}
			}
			if (FilterColumnRightPanel != null)
			{
				if (Template?.FilterColumnRight != null)
				{
					FilterColumnRightPanel.Attributes.Add("class", Template.FilterColumnRight.CalculatedCssClass);
					Template.FilterColumnRight.Content.InstantiateIn(FilterColumnRightPanel);
				}
			}
		}

		private void ConfigureActions()
		{
			if (ActionsPanel != null && Template != null && Template.Actions != null && Template.Actions.Any())
			{
				Template.Actions.ToList().ForEach(x =>
				{
					if (x.Visible)
					{
						HtmlGenericControl item = new HtmlGenericControl("div");
						item.Attributes.Add("class", x.CalculatedCssClass);
						if (!string.IsNullOrEmpty(x.ApiUrl))
						{
							item.Attributes.Add("data-mspctable-apiurl", x.ApiUrl);
							// The method is sent in lower case, and "get" is used when ApiMethod
							// is empty. For example, "POST" becomes "post".
							item.Attributes.Add("data-mspctable-apimethod", !string.IsNullOrEmpty(x.ApiMethod) ? x.ApiMethod.ToLower() : "get" );
						}
						if (x.ReloadTable)
						{
							// An empty value is enough, because only the presence of the attribute
							// is meaningful.
							item.Attributes.Add("data-mspctable-reloadtable", "");
						}
						if (x.Content != null)
						{
							x.Content.InstantiateIn(item);
						}

						ActionsPanel.Controls.Add(item);
					}
				});
			}
		}
	}
}
