/*
 * Shows an option label next to a link that flips a true/false state kept in ViewState. The link's
 * text comes from the local resources for the enabled or disabled state.
 */
using System;
using System.Web.UI;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineToggle : UserControl
    {
        private const string StateKey = "state";

        private bool State
        {
            // Convert.ToBoolean turns a missing entry (null) into false, so the state starts off.
            get { return Convert.ToBoolean(ViewState[StateKey]); }
            set { ViewState[StateKey] = value; }
        }

        public string OptionText
        {
            set { lblOptionLabelText.Text = value; }
        }

        public bool IsEnabled
        {
            set { lnkChangeState.Enabled = value; }
        }


        public void SetState(bool state)
        {
            State = state;
            lnkChangeState.Text = (string)GetLocalResourceObject(state
                                                             ? "EnabledState"
                                                             : "DisabledState");
        }

        public bool GetState()
        {
            return State;
        }
        
        /// <summary>
        /// Each click inverts the stored state and refreshes the link text through SetState.
        /// </summary>
        protected void lnkChangeState_Click(object sender, EventArgs e)
        {
            SetState(!State);
        }
    }
}
