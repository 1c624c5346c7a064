/*
 * Edits one Exchange Online retention policy tag: its name, type, age limit and retention action.
 * On the first request, Page_Load fills both dropdowns from the localized enum names and then
 * calls Clear to show a blank tag. SetTag loads a tag into the controls, and GetTag builds a new
 * tag from their current values.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    #region Usings
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using TalleRex.Portal.Code.UserControls;
    using TalleRex.Portal.UserControls;
    using TalleRex.EnterpriseServer;
    using TalleRex.Providers.Base.ExchangeOnlineServices;
    using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
    using TalleRex.Providers.Base.HostedSolution;
    #endregion

    #region class EoRetentionPolicyTagEdit

    public class EoRetentionPolicyTagEdit : TalleRexControlBase
    {
        #region Controls

        protected CollapsiblePanel secPolicy;
        protected Panel Policy;
        protected HiddenField hdnId;
        protected Localize locName;
        protected TextBox txtPolicy;
        protected RequiredFieldValidator valRequirePolicy;
        protected Localize locType;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddTagType;
        protected Localize locAgeLimitForRetention;
        protected QuotaEditor ageLimitForRetention;
        protected Localize locRetentionAction;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddRetentionAction;

        #endregion

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // filling types of policy
                string[] types = Enum.GetNames(typeof(ExchangeRetentionPolicyTagType));
                ddTagType.Items.Clear();
                for (int i = 0; i < types.Length; i++)
                {
                    var localizedText = this.GetSharedLocalizedString("Text." + types[i]);
                    // Item values are positions in Enum.GetNames, while SetTag and GetTag treat
                    // them as the enum's numeric values. The two agree only while the enum values
                    // are consecutive from 0.
                    ddTagType.Items.Add(new ListItem(localizedText, i.ToString()));
                }

                // filling actions
                var actions = Enum.GetNames(typeof(ExchangeRetentionPolicyTagAction));
                ddRetentionAction.Items.Clear();
                for (int i = 0; i < actions.Length; i++)
                {
                    var localizedText = this.GetSharedLocalizedString("Text." + actions[i]);
                    ddRetentionAction.Items.Add(new ListItem(localizedText, i.ToString()));
                }
                // Clear runs after both lists are filled because SetTag selects items by value.
                Clear();
            }
        }

        /// <summary>
        /// Sets the tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void SetTag(ExchangeOnlineRetentionPolicyTag tag)
        {
            hdnId.Value = tag.Id;
            this.txtPolicy.Text = tag.Name;
            this.ddTagType.SelectedValue = ((int)tag.Type).ToString();
            // A tag with retention turned off shows -1 in the quota editor, whatever its stored
            // age limit.
            this.ageLimitForRetention.QuotaValue = tag.RetentionEnabled ? tag.AgeLimitForRetention : -1;
            this.ddRetentionAction.SelectedValue = ((int)tag.RetentionAction).ToString();
            // The type can be chosen only for a new tag, meaning one with an empty Id; for an
            // existing tag it is locked.
            ddTagType.Enabled = string.IsNullOrEmpty(tag.Id);
        }

        /// <summary>
        /// Gets the tag.
        /// </summary>
        /// <returns>Tag</returns>
        public ExchangeOnlineRetentionPolicyTag GetTag()
        {
            // Enum.Parse accepts the numeric strings the dropdowns hold. The Id comes back from
            // the hidden field, so an edited tag keeps it.
            return new ExchangeOnlineRetentionPolicyTag
            {
                Id = hdnId.Value,
                Name = txtPolicy.Text,
                Type = (ExchangeRetentionPolicyTagType)Enum.Parse(typeof(ExchangeRetentionPolicyTagType), ddTagType.SelectedValue),
                AgeLimitForRetention = ageLimitForRetention.QuotaValue,
                RetentionAction = (ExchangeRetentionPolicyTagAction)Enum.Parse(typeof(ExchangeRetentionPolicyTagAction), ddRetentionAction.SelectedValue)
            };
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Loads a freshly constructed tag through SetTag, so every control takes that tag's
            // default values.
            this.SetTag(new ExchangeOnlineRetentionPolicyTag());
        }
        #endregion
    }

    #endregion
}
