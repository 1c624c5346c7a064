namespace TalleRex.Portal.ExchangeServer.UserControls
{
    using System;
    using System.Linq;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The mailbox plan picker of the group actions (SetMailboxPlan) and the create-user form: the organization's plans
    /// (esExchangeServer.GetExchangeMailboxPlans, not the archiving ones), the default plan chosen first;
    /// MailboxPlanId is the chosen plan's id as text. Disabled greys it out where the mailbox actions are hidden.
    /// Changed is raised when another plan is picked; the list posts back on a change only when Changed has a handler.
    /// </summary>
    public class MailboxPlanSelector : TalleRexControlBase
    {
        private readonly DropDownList ddlMailboxPlan = new DropDownList { ID = "ddlMailboxPlan", CssClass = "form-control" };

        public bool Disabled
        {
            get { return !ddlMailboxPlan.Enabled; }
            set { ddlMailboxPlan.Enabled = !value; }
        }

        public string MailboxPlanId
        {
            get { return ddlMailboxPlan.SelectedValue; }
            set { ddlMailboxPlan.SelectedValue = value; }
        }

        public event EventHandler Changed;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ddlMailboxPlan.SelectedIndexChanged += (sender, args) => Changed?.Invoke(this, args);
            Controls.Add(ddlMailboxPlan);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ddlMailboxPlan.AutoPostBack = Changed != null;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack || PanelRequest.ItemID <= 0)
                return;
            var plans = ES.Services.ExchangeServer.GetExchangeMailboxPlans(PanelRequest.ItemID, false) ?? new TalleRex.Providers.HostedSolution.ExchangeMailboxPlan[0];
            foreach (var plan in plans.OrderByDescending(p => p.IsDefault))
                ddlMailboxPlan.Items.Add(new ListItem(plan.MailboxPlan, plan.MailboxPlanId.ToString()));
        }
    }

    /// <summary>
    /// The mailbox type picker of the convert-mailbox group action: the types UserActions.CheckMailboxTypesQuota
    /// knows (user, room and equipment, shared mailbox; that check decides on the quotas); SelectedType is the chosen
    /// ExchangeAccountType number.
    /// </summary>
    public class MailboxTypeSelector : TalleRexControlBase
    {
        private readonly RadioButtonList rbMailboxType = new RadioButtonList { ID = "rbMailboxType" };

        public int SelectedType
        {
            get { return Utils.ParseInt(rbMailboxType.SelectedValue); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(rbMailboxType);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack)
                return;
            Add(TalleRex.Providers.HostedSolution.ExchangeAccountType.Mailbox);
            Add(TalleRex.Providers.HostedSolution.ExchangeAccountType.Room);
            Add(TalleRex.Providers.HostedSolution.ExchangeAccountType.Equipment);
            Add(TalleRex.Providers.HostedSolution.ExchangeAccountType.SharedMailbox);
            rbMailboxType.SelectedIndex = 0;
        }

        private void Add(TalleRex.Providers.HostedSolution.ExchangeAccountType type)
        {
            rbMailboxType.Items.Add(new ListItem(GetSharedLocalizedString("ExchangeAccountType." + type), ((int)type).ToString()));
        }
    }
}
