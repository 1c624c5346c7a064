/*
 * Edits the mail-flow settings of an Exchange Online recipient: forwarding, plus lists of senders
 * whose messages are accepted or rejected. Values are pushed in through the properties. On the
 * first request, OnPreRender turns ForwardingAddress and DeliverToMailboxAndForward into checkbox
 * states and looks up the forwarding account to preselect it. On postback, the accept and reject
 * lists are read back through the same properties, and the forwarding controls through the exposed
 * getters. Validate checks that no sender appears in both lists.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using TalleRex.EnterpriseServer;
    using TalleRex.Extensions;
    using TalleRex.Portal.Code.UserControls;
    using TalleRex.Portal.SkinControls;
    using TalleRex.Portal.UserControls;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.ExchangeOnlineServices;
    #endregion

    #region class EoMailFlow

    public class EoMailFlow : TalleRexControlBase
    {
        #region Controls

        protected CollapsiblePanel secForwarding;
        protected Panel Forwarding;
        protected UpdatePanel ForwardingUpdatePanel;
        protected SimpleCheckBox chkEnabledForwarding;
        protected Panel forwardingAddressPanel;
        protected HtmlGenericControl ForwardSettingsPanel;
        protected Localize locForwardTo;
        protected ExchangeOnlineAccountSelector forwardingAddresses;
        protected SimpleCheckBox chkDoNotDeleteOnForward;
        protected CollapsiblePanel secAcceptMessagesFrom;
        protected Panel AcceptMessagesFrom;
        protected RadioButtonList rblAcceptMessages;
        protected ExchangeOnlineAccountList acceptAccounts;
        protected SimpleCheckBox chkSendersAuthenticated;
        protected CollapsiblePanel secRejectMessagesFrom;
        protected Panel RejectMessagesFrom;
        protected RadioButtonList rblRejectMessages;
        protected ExchangeOnlineAccountList rejectAccounts;

        #endregion

        #region Properties

        /// <summary>
        /// MessageId settings for Modal popup
        /// </summary>
        public string MessageBoxId
        {
            get;
            set;
        }

        /// <summary>
        /// MailBox messageBox 
        /// </summary>
        protected SimpleMessageBox MessageBox
        {
            // Looks up a sibling control by MessageBoxId. MessageBoxId must be set and must name a
            // SimpleMessageBox under the same parent, otherwise this returns null.
            get { return this.Parent.FindControl(this.MessageBoxId) as SimpleMessageBox; }
        }

        public IEnumerable<ExchangeOnlineAccount> AcceptAccounts
        {
            get
            {
                // The list counts only while the second radio option is chosen. Otherwise an empty
                // list is returned, even if the list control still holds items.
                if (this.rblAcceptMessages.SelectedIndex != 1)
                {
                    return new List<ExchangeOnlineAccount>();
                }
                return this.acceptAccounts.GetItems(SelectedState.All);
            }
            set
            {
                // value must not be null, since Any is called on it. An empty sequence selects the
                // first radio option and hides the list; a non-empty one selects the second option
                // and shows the list.
                this.acceptAccounts.SetItems(value);
                this.acceptAccounts.Visible = value.Any();
                this.rblAcceptMessages.SelectedIndex = value.Any() ? 1 : 0;
            }
        }

        public IEnumerable<ExchangeOnlineAccount> RejectAccounts
        {
            get
            {
                // Same rule as AcceptAccounts: only the second radio option yields the list's
                // items.
                if (this.rblRejectMessages.SelectedIndex != 1)
                {
                    return new List<ExchangeOnlineAccount>();
                }
                return this.rejectAccounts.GetItems(SelectedState.All);
            }
            set
            {
                this.rejectAccounts.SetItems(value);
                this.rejectAccounts.Visible = value.Any();
                this.rblRejectMessages.SelectedIndex = value.Any() ? 1 : 0;
            }
        }

        /// <summary>
        /// Read only in OnPreRender on the first request, and changes made on postbacks are not
        /// written back into it.
        /// </summary>
        public string ForwardingAddress { get; set; }

        public bool DeliverToMailboxAndForward { get; set; }

        public bool RequireSenderAuthenticationEnabled
        {
            get { return this.chkSendersAuthenticated.Checked; }
            set { chkSendersAuthenticated.Checked = value; }
        }

        #endregion

        #region Page Events

        public SimpleCheckBox EnableForwarding
        {
            get { return chkEnabledForwarding; }
        }

        public ExchangeOnlineAccountSelector ForwardingAddresses
        {
            get { return forwardingAddresses; }
        }

        public SimpleCheckBox DoNotDeleteOnForward
        {
            get { return chkDoNotDeleteOnForward; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.ForwardingAddresses.MailboxesEnabled = true;
                this.ForwardingAddresses.ContactsEnabled = true;
                this.ForwardingAddresses.DistributionListsEnabled = true;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!IsPostBack)
            {
                // Forwarding counts as enabled whenever an address was supplied. The account is
                // then fetched by that address and preselected in the selector.
                chkEnabledForwarding.Checked = !this.ForwardingAddress.IsNullOrEmpty();
                chkDoNotDeleteOnForward.Checked = this.DeliverToMailboxAndForward;
                if (chkEnabledForwarding.Checked)
                {
                    var forwardingAccount = ES.Services.ExchangeOnline.GetAccount(PanelRequest.ItemID, this.ForwardingAddress);
                    this.ForwardingAddresses.SetSelectedItem(forwardingAccount);
                }
                ToggleControls();
            }
        }
        #endregion

        #region Methods

        public bool Validate()
        {
            // Conflicts are matched by account Id. Because inactive lists come back empty, a
            // conflict can arise only when both lists are switched on. For example, accept {a, b}
            // with reject {b} fails on b.
            var conflicts = this.AcceptAccounts.Intersect(this.RejectAccounts, new EqualityComparer<ExchangeOnlineAccount, string>(x => x.Id));
            if (conflicts.Any())
            {
                MessageBox.ShowErrorMessage("EXCHANGE_UPDATE_DLIST_MAILFLOW_RECIPIENT_CONFLICT");
                return false;
            }

            return true;
        }
        #endregion

        #region Events

        /// <summary>
        /// Shows the sender list only for the second option, and the AcceptAccounts getter applies
        /// the same index rule when reading.
        /// </summary>
        protected void rblAcceptMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Show/hide SenderList
            this.acceptAccounts.Visible = rblAcceptMessages.SelectedIndex == 1;
        }

        protected void rblRejectMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Show/hide SenderList
            this.rejectAccounts.Visible = rblRejectMessages.SelectedIndex == 1;
        }

        private void ToggleControls()
        {
            // Hides the panel with a CSS class instead of Visible, so the panel and its selector
            // are still rendered while hidden.
            forwardingAddressPanel.CssClass = chkEnabledForwarding.Checked ? "" : "hidden";
        }

        protected void chkEnabledForwarding_CheckedChanged(object sender, EventArgs e)
        {
            this.ToggleControls();
        }
        #endregion

    }

    #endregion
}
