using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Virtualization;

namespace TalleRex.Portal.VPS2016.UserControls
{
    /// <summary>
    /// The Hyper-V generation (1 or 2) of the VPS 2016 create-by-template wizard: a drop-down in
    /// Edit mode (saved into the machine's Generation), read-only elsewhere (the summary shows the bound machine's value).
    /// </summary>
    public class Generation : TalleRexControlBase, IVirtualMachineSettingsControl
    {
        private readonly DropDownList ddlGeneration = new DropDownList { ID = "ddlGeneration", CssClass = "form-control" };

        public VirtualMachineSettingsMode Mode { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ddlGeneration.Items.Add(new ListItem("1", "1"));
            ddlGeneration.Items.Add(new ListItem("2", "2"));
            ddlGeneration.Enabled = Mode == VirtualMachineSettingsMode.Edit;
            Controls.Add(ddlGeneration);
        }

        public int GetSelectedValue()
        {
            return Utils.ParseInt(ddlGeneration.SelectedValue, 1);
        }

        public void SetSelectedValue(int value)
        {
            if (ddlGeneration.Items.FindByValue(value.ToString()) != null)
                ddlGeneration.SelectedValue = value.ToString();
        }

        public void BindItem(VirtualMachine item)
        {
            if (item.Generation > 0)
                SetSelectedValue(item.Generation);
        }

        public void SaveItem(ref VirtualMachine item)
        {
            if (Mode == VirtualMachineSettingsMode.Edit)
                item.Generation = GetSelectedValue();
        }
    }

    /// <summary>
    /// The machine's dynamic memory (on/off, minimum and maximum MB, buffer %, priority) in the create-by-template wizard:
    /// edited in Edit mode and saved into the machine's DynamicMemory, read-only elsewhere;
    /// RefreshByTemplate takes the template's dynamic memory values, each editable as the template allows.
    /// </summary>
    public class DynamicMemoryControl : TalleRexControlBase, IVirtualMachineSettingsControl
    {
        private readonly CheckBox chkEnabled = new CheckBox { ID = "chkDynamicMemory", Text = "Dynamic memory" };
        private readonly TextBox txtMinimum = new TextBox { ID = "txtDynamicMemoryMinimum", CssClass = "form-control" };
        private readonly TextBox txtMaximum = new TextBox { ID = "txtDynamicMemoryMaximum", CssClass = "form-control" };
        private readonly TextBox txtBuffer = new TextBox { ID = "txtDynamicMemoryBuffer", CssClass = "form-control" };
        private readonly TextBox txtPriority = new TextBox { ID = "txtDynamicMemoryPriority", CssClass = "form-control" };

        public VirtualMachineSettingsMode Mode { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(chkEnabled);
            foreach (var pair in new[] { Tuple.Create("Minimum (MB)", txtMinimum), Tuple.Create("Maximum (MB)", txtMaximum), Tuple.Create("Buffer (%)", txtBuffer), Tuple.Create("Priority", txtPriority) })
            {
                Controls.Add(new Label { Text = pair.Item1, AssociatedControlID = pair.Item2.ID });
                Controls.Add(pair.Item2);
            }
            if (Mode != VirtualMachineSettingsMode.Edit)
                chkEnabled.Enabled = txtMinimum.Enabled = txtMaximum.Enabled = txtBuffer.Enabled = txtPriority.Enabled = false;
        }

        public void BindItem(VirtualMachine item)
        {
            var memory = item.DynamicMemory;
            if (memory == null)
                return;
            chkEnabled.Checked = memory.Enabled;
            txtMinimum.Text = memory.Minimum.ToString();
            txtMaximum.Text = memory.Maximum.ToString();
            txtBuffer.Text = memory.Buffer.ToString();
            txtPriority.Text = memory.Priority.ToString();
        }

        public void SaveItem(ref VirtualMachine item)
        {
            if (Mode != VirtualMachineSettingsMode.Edit)
                return;
            item.DynamicMemory = new DynamicMemory
            {
                Enabled = chkEnabled.Checked,
                Minimum = Utils.ParseInt(txtMinimum.Text.Trim()),
                Maximum = Utils.ParseInt(txtMaximum.Text.Trim()),
                Buffer = Utils.ParseInt(txtBuffer.Text.Trim()),
                Priority = Utils.ParseInt(txtPriority.Text.Trim())
            };
        }

        public void RefreshByTemplate(VmTemplate template)
        {
            if (template == null)
                return;
            var enabled = template.Values.FirstOrDefault(v => v.KeyId == VmTemplateParameterKey.DynamicMemory);
            if (enabled != null)
            {
                chkEnabled.Checked = enabled.Value == bool.TrueString;
                chkEnabled.Enabled = enabled.AllowUserControl;
            }
            Refresh(template, VmTemplateParameterKey.DynamicMemoryMin, txtMinimum);
            Refresh(template, VmTemplateParameterKey.DynamicMemoryMax, txtMaximum);
            Refresh(template, VmTemplateParameterKey.DynamicMemoryBuffer, txtBuffer);
            Refresh(template, VmTemplateParameterKey.DynamicMemoryWeight, txtPriority);
        }

        private static void Refresh(VmTemplate template, VmTemplateParameterKey key, TextBox box)
        {
            var value = template.Values.FirstOrDefault(v => v.KeyId == key);
            if (value == null)
                return;
            if (!string.IsNullOrEmpty(value.Value))
                box.Text = value.Value;
            box.Enabled = value.AllowUserControl;
        }
    }

    /// <summary>
    /// The SCVMM availability sets the new machine joins: when IsScVmmEnabled (the wizard sets it on
    /// first load), a check box list of the space's sets (esVirtualizationServer/GetAvailabilitySets); Value = the checked ones.
    /// </summary>
    public class AvailabilitySets : TalleRexControlBase
    {
        private readonly CheckBoxList chkSets = new CheckBoxList { ID = "chkAvailabilitySets" };

        public bool IsScVmmEnabled
        {
            get { return ViewState["IsScVmmEnabled"] as bool? ?? false; }
            set { ViewState["IsScVmmEnabled"] = value; }
        }

        public string[] Value
        {
            get { return chkSets.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToArray(); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(chkSets);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack || !IsScVmmEnabled)
                return;
            foreach (var set in ES.Services.VPS2016.GetAvailabilitySets(PanelSecurity.PackageId) ?? new string[0])
                chkSets.Items.Add(new ListItem(set, set));
        }
    }
}

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// A yes/no line of a summary: a read-only check box showing Value.
    /// </summary>
    public class CheckBoxOption : System.Web.UI.WebControls.WebControl, System.Web.UI.INamingContainer
    {
        private readonly System.Web.UI.WebControls.CheckBox chkValue = new System.Web.UI.WebControls.CheckBox { ID = "chkValue", Enabled = false };

        public bool Value
        {
            get { return chkValue.Checked; }
            set { chkValue.Checked = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(chkValue);
        }
    }

    /// <summary>The VPS 2012 screens' name of the summary's yes/no line (CheckBoxOption).</summary>
    public class CheckBoxOptionVPS2012 : CheckBoxOption
    {
    }
}
