/*
 * Edits per-user document-protection settings: a folder path, three labels (each with a use flag,
 * an id and a name) and the chosen online service. Page_Load fills the service drop-down on the
 * first request. BindSettings copies stored values into the controls, and SaveSettings writes them
 * back under the same keys. BindLabels shows each label's id and name block only while its use box
 * is checked, and it runs after loading and on every box change.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Azure
{
    public partial class AipPolicyEditor : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request binds the list, so a postback does not rebind it and reset
            // the user's selection.
            if (!IsPostBack)
            {
                BindMsolServices();
            }
        }

        private void BindMsolServices()
        {
            ServiceInfo[] services = ES.Services.MicrosoftOnline.GetAllMsolServices(PanelSecurity.EffectiveUserId);

            // Each item's value is the service id as a string, and its text joins server and
            // service names; for example, server SRV1 and service MSOL gives "SRV1. MSOL".
            ddlMsolServices.DataSource = services.Select(s => new {Value = s.ServiceId.ToString(), Text =  s.ServerName + ". " + s.ServiceName});
            ddlMsolServices.DataTextField = "Text";
            ddlMsolServices.DataValueField = "Value";
            ddlMsolServices.DataBind();
        }

        public void BindSettings(UserSettings settings)
        {
            // Keys read here must match the keys written in SaveSettings, or saved values will not
            // reappear.
            txtAipFolder.Text = settings["MsolDirectoryForDocsProtection"];
            // A missing key reads as false, and the "True" or "False" text that SaveSettings
            // writes through bool.ToString parses back here.
            chkUseLabel1.Checked = bool.Parse(settings["MsolAipLabel1Use"] ?? "false");
            chkUseLabel2.Checked = bool.Parse(settings["MsolAipLabel2Use"] ?? "false");
            chkUseLabel3.Checked = bool.Parse(settings["MsolAipLabel3Use"] ?? "false");
            txtLabelId1.Text = settings["MsolAipLabel1Id"];
            txtLabelId2.Text = settings["MsolAipLabel2Id"];
            txtLabelId3.Text = settings["MsolAipLabel3Id"];
            txtLabelName1.Text = settings["MsolAipLabel1Name"];
            txtLabelName2.Text = settings["MsolAipLabel2Name"];
            txtLabelName3.Text = settings["MsolAipLabel3Name"];

            // The stored value is the service id string produced by BindMsolServices, so it
            // selects the matching item.
            ddlMsolServices.SelectedValue = settings["MsolAipMsolService"];

            // Runs after the boxes are set so the label blocks match the loaded flags.
            BindLabels();
        }

        public void SaveSettings(UserSettings settings)
        {
            settings["MsolDirectoryForDocsProtection"] = txtAipFolder.Text;
            settings["MsolAipLabel1Use"] = chkUseLabel1.Checked.ToString();
            settings["MsolAipLabel2Use"] = chkUseLabel2.Checked.ToString();
            settings["MsolAipLabel3Use"] = chkUseLabel3.Checked.ToString();
            settings["MsolAipLabel1Id"] = txtLabelId1.Text;
            settings["MsolAipLabel2Id"] = txtLabelId2.Text;
            settings["MsolAipLabel3Id"] = txtLabelId3.Text;
            settings["MsolAipLabel1Name"] = txtLabelName1.Text;
            settings["MsolAipLabel2Name"] = txtLabelName2.Text;
            settings["MsolAipLabel3Name"] = txtLabelName3.Text;
            settings["MsolAipMsolService"] = ddlMsolServices.SelectedValue;
        }

        private void BindLabels()
        {
            // Unchecking a label only hides its block; its id and name text stays in the boxes and
            // is still saved.
            divLabel1.Visible = chkUseLabel1.Checked;
            divLabel2.Visible = chkUseLabel2.Checked;
            divLabel3.Visible = chkUseLabel3.Checked;
        }

        protected void chkAipLabel1_OnCheckedChanged(object sender, EventArgs e)
        {
            BindLabels();
        }

        protected void chkAipLabel2_OnCheckedChanged(object sender, EventArgs e)
        {
            BindLabels();
        }

        protected void chkAipLabel3_OnCheckedChanged(object sender, EventArgs e)
        {
            BindLabels();
        }

    }
}
