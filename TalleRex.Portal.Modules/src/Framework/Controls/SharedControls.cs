using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// The "please wait" support of a module that runs long server calls: it holds the progress popup
    /// (ModalPopupProperties) that the page shows while a postback runs.
    /// </summary>
    public class EnableAsyncTasksSupport : UserControl
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(new AjaxControlToolkit.ModalPopupExtender { ID = "ModalPopupProperties" });
        }
    }

    /// <summary>
    /// A titled section that the user folds and unfolds: HeaderText is its title; the controls placed after it in
    /// the page (the section body, TargetControlID) show or hide on a click; IsCollapsed is the starting state.
    /// </summary>
    public class CollapsiblePanel : WebControl
    {
        public CollapsiblePanel() : base(HtmlTextWriterTag.Div) { }

        public string HeaderText
        {
            get => (string)ViewState["HeaderText"];
            set => ViewState["HeaderText"] = value;
        }

        public bool IsCollapsed
        {
            get => (bool?)ViewState["IsCollapsed"] ?? false;
            set => ViewState["IsCollapsed"] = value;
        }

        public string TargetControlID
        {
            get => (string)ViewState["TargetControlID"];
            set => ViewState["TargetControlID"] = value;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var target = string.IsNullOrEmpty(TargetControlID) ? null : NamingContainer?.FindControl(TargetControlID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "collapsible-header" + (IsCollapsed ? " collapsed" : ""));
            writer.AddAttribute("data-toggle", "collapse");
            if (target != null) writer.AddAttribute("data-target", "#" + target.ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:void(0);");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(HeaderText ?? "");
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// The Save / Save and exit / Cancel / Delete buttons of an edit form, raising SaveClick, SaveExitClick,
    /// CancelClick and DeleteClick.
    /// </summary>
    public class ItemButtonPanel : UserControl
    {
        private readonly Button _save = new Button { ID = "btnSave", CssClass = "btn btn-success" };
        private readonly Button _saveExit = new Button { ID = "btnSaveExit", CssClass = "btn btn-primary" };
        private readonly Button _cancel = new Button { ID = "btnCancel", CssClass = "btn btn-default", CausesValidation = false };
        private readonly Button _delete = new Button { ID = "btnDelete", CssClass = "btn btn-danger", CausesValidation = false };

        public event EventHandler SaveClick;
        public event EventHandler SaveExitClick;
        public event EventHandler CancelClick;
        public event EventHandler DeleteClick;

        public ItemButtonPanel()
        {
            _save.Text = "Save";
            _saveExit.Text = "Save and Exit";
            _cancel.Text = "Cancel";
            _delete.Text = "Delete";
            _delete.Visible = false;
            _save.Click += (s, e) => SaveClick?.Invoke(this, e);
            _saveExit.Click += (s, e) => SaveExitClick?.Invoke(this, e);
            _cancel.Click += (s, e) => CancelClick?.Invoke(this, e);
            _delete.Click += (s, e) => DeleteClick?.Invoke(this, e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_save);
            Controls.Add(_saveExit);
            Controls.Add(_cancel);
            Controls.Add(_delete);
        }

        public bool ButtonSaveVisible { get => _save.Visible; set => _save.Visible = value; }
        public bool ButtonSaveExitVisible { get => _saveExit.Visible; set => _saveExit.Visible = value; }
        public bool ButtonCancelVisible { get => _cancel.Visible; set => _cancel.Visible = value; }
        public bool ButtonDeleteVisible { get => _delete.Visible; set => _delete.Visible = value; }
        public string ButtonSaveText { get => _save.Text; set => _save.Text = value; }

        public string OnSaveClientClick
        {
            get => _save.OnClientClick;
            set { _save.OnClientClick = value; _saveExit.OnClientClick = value; }
        }

        public string ValidationGroup
        {
            get => _save.ValidationGroup;
            set { _save.ValidationGroup = value; _saveExit.ValidationGroup = value; }
        }
    }
}
