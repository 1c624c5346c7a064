/*
 * Edits Mailchimp policy settings held in a UserSettings collection: an API key and up to three
 * member lists, each with an id, a name and a use flag. BindSettings copies the stored strings
 * into the form controls, and SaveSettings writes the trimmed control values back under the same
 * keys. Each list's id and name fields sit in a container shown only while its check box is
 * ticked, and BindLists applies that after loading and on every check box change.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.Mailchimp
{
    public partial class SettingsMailchimpPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName("SettingsMailchimpPolicy");

            // Missing or empty stored values become an empty text box.
            txtMembersListId1.Text = string.IsNullOrEmpty(settings["MailchimpPolicyList1Id"]) ? "" : settings["MailchimpPolicyList1Id"];
            txtMembersListId2.Text = string.IsNullOrEmpty(settings["MailchimpPolicyList2Id"]) ? "" : settings["MailchimpPolicyList2Id"];
            txtMembersListId3.Text = string.IsNullOrEmpty(settings["MailchimpPolicyList3Id"]) ? "" : settings["MailchimpPolicyList3Id"];

            txtMembersListName1.Text = string.IsNullOrEmpty(settings["MailchimpPolicyList1Name"]) ? "" : settings["MailchimpPolicyList1Name"];
            txtMembersListName2.Text = string.IsNullOrEmpty(settings["MailchimpPolicyList2Name"]) ? "" : settings["MailchimpPolicyList2Name"];
            txtMembersListName3.Text = string.IsNullOrEmpty(settings["MailchimpPolicyList3Name"]) ? "" : settings["MailchimpPolicyList3Name"];

            // A flag counts as ticked only when present and parseable; bool.Parse accepts "True"
            // or "False" in any case, and any other non-empty text throws here instead of leaving
            // the box unchecked.
            chkUseMemberList1.Checked = !string.IsNullOrEmpty(settings["MailchimpPolicyList1Use"]) && bool.Parse(settings["MailchimpPolicyList1Use"]);
            chkUseMemberList2.Checked = !string.IsNullOrEmpty(settings["MailchimpPolicyList2Use"]) && bool.Parse(settings["MailchimpPolicyList2Use"]);
            chkUseMemberList3.Checked = !string.IsNullOrEmpty(settings["MailchimpPolicyList3Use"]) && bool.Parse(settings["MailchimpPolicyList3Use"]);

            txtApiKey.Text = string.IsNullOrEmpty(settings["MailchimpPolicyApiKey"]) ? "" : settings["MailchimpPolicyApiKey"];

            // Runs after the check boxes are set so each container's visibility matches the stored
            // flags.
            BindLists();
        }

        public void SaveSettings(UserSettings settings)
        {
            // Fields of lists whose check box is off are still saved, so their id and name are
            // kept while the list is unused.
            settings["MailchimpPolicyList1Id"] = txtMembersListId1.Text.Trim();
            settings["MailchimpPolicyList2Id"] = txtMembersListId2.Text.Trim();
            settings["MailchimpPolicyList3Id"] = txtMembersListId3.Text.Trim();

            settings["MailchimpPolicyList1Name"] = txtMembersListName1.Text.Trim();
            settings["MailchimpPolicyList2Name"] = txtMembersListName2.Text.Trim();
            settings["MailchimpPolicyList3Name"] = txtMembersListName3.Text.Trim();

            // bool.ToString yields "True" or "False", the form BindSettings parses back.
            settings["MailchimpPolicyList1Use"] = chkUseMemberList1.Checked.ToString();
            settings["MailchimpPolicyList2Use"] = chkUseMemberList2.Checked.ToString();
            settings["MailchimpPolicyList3Use"] = chkUseMemberList3.Checked.ToString();

            settings["MailchimpPolicyApiKey"] = txtApiKey.Text.Trim();
        }

        protected void chkUseMemberList1_OnCheckedChanged(object sender, EventArgs e)
        {
            BindLists();
        }

        /// <summary>
        /// Refreshes all three containers rather than only the changed one, so the three check box
        /// handlers can share it.
        /// </summary>
        private void BindLists()
        {
            divMailList1.Visible = chkUseMemberList1.Checked;
            divMailList2.Visible = chkUseMemberList2.Checked;
            divMailList3.Visible = chkUseMemberList3.Checked;
        }

        protected void chkUseMemberList2_OnCheckedChanged(object sender, EventArgs e)
        {
            BindLists();
        }

        protected void chkUseMemberList3_OnCheckedChanged(object sender, EventArgs e)
        {
            BindLists();
        }
    }
}
