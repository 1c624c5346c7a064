/*
 * Edits one retention policy: its name, a hidden id and the tags attached to it. The full tag
 * catalogue is fetched once, on the first request, and kept in view state alongside the chosen
 * tags so both survive postbacks. Callers load a policy with SetItem and read an edited copy back
 * with GetItem. The add and delete handlers change the chosen list and then call
 * UpdateTagControls, which rebinds the grid with the chosen tags and the drop-down with the
 * catalogue tags not yet chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Retentions;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class EoRetentionPolicyEdit : TalleRexControlBase
    {
        /// <summary>
        /// View state keys for the catalogue and the chosen tags. Both getters fall back to a new
        /// empty list when nothing is stored, so callers never receive null.
        /// </summary>
        private const string AllTagsViewStateKey = "AllTagsViewStateKey";
        private const string TagsViewStateKey = "TagsViewStateKey";

        public string ValidationGroup
        {
            set { valRequireRetentionPlan.ValidationGroup = value; }
        }

        #region Properties

        private IEnumerable<ExchangeOnlineRetentionPolicyTag> AllTags
        {
            get
            {
                return ViewState[AllTagsViewStateKey] as IEnumerable<ExchangeOnlineRetentionPolicyTag> ?? new List<ExchangeOnlineRetentionPolicyTag>();
            }
            set { ViewState[AllTagsViewStateKey] = value; }
        }

        private IEnumerable<ExchangeOnlineRetentionPolicyTag> Tags
        {
            get
            {
                return ViewState[TagsViewStateKey] as IEnumerable<ExchangeOnlineRetentionPolicyTag> ?? new List<ExchangeOnlineRetentionPolicyTag>();
            }
            set { ViewState[TagsViewStateKey] = value; }
        }
        #endregion
        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
                return;

            // Asks for rows starting at 0 with int.MaxValue as the count, so the whole catalogue
            // arrives in one call.
            AllTags = ES.Services.ExchangeOnline.GetRetentionPolicyTags(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items;
            UpdateTagControls();
        }
        #endregion

        #region Public Methods
        public void SetItem(ExchangeOnlineRetentionPolicy policy)
        {
            txtRetentionPolicyName.Text = policy.Name;
            hdnId.Value = policy.Id;
            // If the policy's Tags is null, the getter reads it back as an empty list.
            Tags = policy.Tags;
            UpdateTagControls();
        }

        public ExchangeOnlineRetentionPolicy GetItem()
        {
            return new ExchangeOnlineRetentionPolicy()
            {
                Id = hdnId.Value,
                Name = txtRetentionPolicyName.Text,
                Tags = Tags.ToList()
            };
        }

        #endregion

        #region Event Handlers
        protected void gvTags_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "DeleteItem":
                    var tagId = e.CommandArgument.ToString();
                    // Removes every chosen tag with that Id and rebinds, which puts the tag back
                    // in the drop-down.
                    Tags = Tags.Where(x => x.Id != tagId).ToList();
                    UpdateTagControls();
                    break;
            }

        }

        protected void bntAddTag_Click(object sender, EventArgs e)
        {
            var tagId = ddTags.SelectedValue;
            // First throws if no catalogue tag has the selected Id. The chosen list is copied,
            // extended and assigned back, so the new list is what gets stored in view state.
            var tag = AllTags.First(x => x.Id == tagId);
            var selectedTags = Tags.ToList();
            selectedTags.Add(tag);
            Tags = selectedTags;

            UpdateTagControls();
        }
        #endregion

        #region Private Methods
        private void UpdateTagControls()
        {
            gvTags.DataSource = Tags;
            gvTags.DataBind();

            // Except is keyed on Id, so a catalogue tag is hidden whenever a chosen tag shares its
            // Id. Except also collapses repeated Ids in the result.
            ddTags.DataSource = AllTags.Except(Tags, new EqualityComparer<ExchangeOnlineRetentionPolicyTag, string>(x => x.Id));
            ddTags.DataValueField = "Id";
            ddTags.DataTextField = "Name";
            ddTags.DataBind();
        }

        #endregion
    }
}
