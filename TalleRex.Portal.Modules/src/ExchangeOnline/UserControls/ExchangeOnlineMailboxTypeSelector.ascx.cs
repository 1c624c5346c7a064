/*
 * Offers the mailbox types a package may create as radio buttons and exposes the chosen one as an
 * integer. The list is built from the cached package context's quotas on the first load only.
 * Callers can rebuild it with a preferred selection through BindMailboxTypes.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ES = TalleRex.EnterpriseServer;

    public partial class ExchangeOnlineMailboxTypeSelector : TalleRexControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.BindMailboxTypes();
            }
        }

        /// <summary>
        /// Parsed from the selected radio value, which BindMailboxTypes stores as the enum's
        /// integer value.
        /// </summary>
        public int SelectedType
        {
            get
            {
                return Utils.ParseInt(rbMailboxType.SelectedValue);
            }
        }

        public TalleRex.Providers.Base.HostedSolution.ExchangeAccountType ExcludeType { get; set; }
        public TalleRex.Providers.Base.HostedSolution.ExchangeAccountType StartSelectedType { get; set; }

        /// <summary>
        /// Clears and rebuilds the list on each call. Mailbox is offered unless excluded. Room and
        /// equipment need the Mos.Office365ResourceMailboxes quota to be present with a nonzero
        /// allocation, and shared mailboxes need Mos.Office365SharedMailboxes in the same way.
        /// ExcludeType removes its one type from any of these.
        /// </summary>
        public void BindMailboxTypes(string selectedValue = null)
        {
            ES.Base.Packages.PackageContext cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            rbMailboxType.Items.Clear();

            if (ExcludeType != TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Mailbox)
                rbMailboxType.Items.Add(new ListItem(GetMailboxTypeTitle((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Mailbox), ((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Mailbox).ToString()));


            if (cntx.Quotas.ContainsKey("Mos.Office365ResourceMailboxes") &&
                cntx.Quotas["Mos.Office365ResourceMailboxes"].QuotaAllocatedValue != 0)
            {
                if (ExcludeType != TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Room)
                    rbMailboxType.Items.Add(new ListItem(GetMailboxTypeTitle((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Room), ((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Room).ToString()));

                if (ExcludeType != TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Equipment)
                    rbMailboxType.Items.Add(new ListItem(GetMailboxTypeTitle((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Equipment), ((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Equipment).ToString()));
            }

            if (cntx.Quotas.ContainsKey("Mos.Office365SharedMailboxes") &&
                ExcludeType != TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.SharedMailbox &&
                cntx.Quotas["Mos.Office365SharedMailboxes"].QuotaAllocatedValue != 0)
            {
                rbMailboxType.Items.Add(new ListItem(GetMailboxTypeTitle((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.SharedMailbox), ((int)TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.SharedMailbox).ToString()));
            }

            // selectedValue takes precedence over StartSelectedType. A value not among the items
            // throws when assigned and is ignored, leaving the list's default selection.
            try
            {
                rbMailboxType.SelectedValue = selectedValue ?? ((int)this.StartSelectedType).ToString();
            }
            catch
            {
            } // Start selected value not correct
        }

        /// <summary>
        /// Maps numeric type codes to localized titles. Any code not listed returns an empty
        /// string, which gives a radio button with no label.
        /// </summary>
        public string GetMailboxTypeTitle(int mailboxType)
        {
            switch (mailboxType)
            {
                case 7:
                    return GetLocalizedString("UserMailbox.Text");
                case 13:
                    return GetLocalizedString("RoomMailbox.Text");
                case 14:
                    return GetLocalizedString("EquipmentMailbox.Text");
                case 15:
                    return GetLocalizedString("SharedMailbox.Text");
                default:
                    return "";
            }
        }
    }
}
