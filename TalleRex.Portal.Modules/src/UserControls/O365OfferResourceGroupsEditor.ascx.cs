/*
 * Checkbox list of all Office 365 resource groups from the enterprise server, bound to repGroups
 * with each group's Id and Name kept in hidden fields. BindSettings shows every group unchecked.
 * SetSelectedItems rebinds the list with the groups whose Id appears in the given list checked.
 * GetSelectedItems rebuilds groups from the checked rows. chkGroup_OnCheckedChanged stops
 * "Office365ProfessionalPlus" and "Office365Business" from staying checked together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using O365ResourceGroup = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup;

namespace TalleRex.Portal.UserControls
{
    public partial class O365OfferResourceGroupsEditor : TalleRexControlBase
    {
        public string MessageBoxId { get; set; }
        /// <summary>
        /// Looked up on each access in the parent control by MessageBoxId; the as cast yields null
        /// if the control found is of another type.
        /// </summary>
        protected SimpleMessageBox MessageBox => Parent.FindControl(MessageBoxId) as SimpleMessageBox;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
            }
            else
            {
                BindSettings();
            }
        }

        #region Global Settings

        private void BindSettings()
        {
            try
            {
                // A failure here shows an error through MessageBox instead of propagating.
                var offers = ES.Services.MicrosoftOnline.GetAllO365ResourceGroups();

                repGroups.DataSource = offers.Select(x => new
                {
                    Id = x.Id,
                    Name = x.Name,
                    Selected = false
                });
                repGroups.DataBind();
            }
            catch (Exception ex)
            {
                MessageBox.ShowErrorMessage("ORGANIZATION_GET_USER_O365_SETTINGS", ex);
            }
        }

        public void SetSelectedItems(IEnumerable<O365ResourceGroup> usedGroups)
        {
            var offers = ES.Services.MicrosoftOnline.GetAllO365ResourceGroups();

            repGroups.DataSource = offers.Select(x => new
            {
                Id = x.Id,
                Name = x.Name,
                Selected = usedGroups.Any(z => z.Id == x.Id)
            });
            repGroups.DataBind();
        }

        /// <summary>
        /// Runs as an iterator, so the checkbox states are read when the result is enumerated, not
        /// when this method is called. Ids come back through int.Parse on the hidden field text.
        /// </summary>
        public IEnumerable<O365ResourceGroup> GetSelectedItems()
        {
            foreach (RepeaterItem item in repGroups.Items)
            {
                if (((CheckBox)item.FindControl("chkGroup")).Checked)
                {
                    yield return new O365ResourceGroup()
                    {
                        Id = int.Parse(((HiddenField)item.FindControl("hdnId")).Value),
                        Name = ((HiddenField)item.FindControl("hdnName")).Value
                    };
                }
            }
        }
        internal void Clear()
        {
            BindSettings();
        }

        #endregion

        /// <summary>
        /// True when any checked row's hidden name equals name.
        /// </summary>
        private bool GetChecked(string name)
        {
            foreach (RepeaterItem item in repGroups.Items)
            {
                if (((CheckBox)item.FindControl("chkGroup")).Checked)
                {
                    var offerName = ((HiddenField)item.FindControl("hdnName")).Value;
                    if (offerName == name)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sets only the first row whose hidden name equals name.
        /// </summary>
        private void SetChecked(string name, bool value)
        {
            foreach (RepeaterItem item in repGroups.Items)
            {
                var offerName = ((HiddenField)(item.FindControl("hdnName"))).Value;
                if (offerName == name)
                {
                    ((CheckBox)(item.FindControl("chkGroup"))).Checked = value;
                    break;
                }
            }
        }

        protected void chkGroup_OnCheckedChanged(object sender, EventArgs e)
        {
            var chkGroup = sender as CheckBox;
            if (GetChecked("Office365ProfessionalPlus") && 
                GetChecked("Office365Business"))
            {
                // The clicked box decides which group is unchecked. If Business was checked and
                // ProfessionalPlus is clicked, Business is unchecked. If both were already checked
                // and a third group is clicked, ProfessionalPlus is unchecked.
                string name = ((HiddenField)(chkGroup.FindControl("hdnName"))).Value;
                SetChecked(name == "Office365ProfessionalPlus"
                    ? "Office365Business"
                    : "Office365ProfessionalPlus", false);
            }
        }
    }
}
