/*
 * Edits a quota whose value is a bit mask of allowed top-level domains, where -1 means all of
 * them. The quota values live in ViewState so they survive postbacks. The checkbox list offers an
 * All item first, then one item per policy domain carrying that domain's flag. Each change
 * recomputes QuotaValue from the checked items, redraws the checks from that value and raises
 * ValueChanged.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;

namespace TalleRex.Portal.DomainRegistrar
{
	public partial class TopLevelDomainsQuotaEditor : TalleRexControlBase, IQuotaEditor
	{
		public int QuotaId
		{
			// This value must be set before it is read, because unlike the other quota values it
			// has no default of 0.
			get { return (int)ViewState["QuotaId"]; }
			set { ViewState["QuotaId"] = value; }
		}

		public int QuotaTypeId
		{
			get { return (int)ViewState["QuotaTypeId"]; }
			set { ViewState["QuotaTypeId"] = value; }
		}

		public int QuotaValue
		{
			get { return (ViewState["QuotaValue"] == null) ? 0 : (int)ViewState["QuotaValue"]; }
			set { ViewState["QuotaValue"] = value; }
		}

		public int QuotaMinValue
		{
			get { return (ViewState["QuotaMinValue"] == null) ? 0 : (int)ViewState["QuotaMinValue"]; }
			set
			{
				ViewState["QuotaMinValue"] = value;
				// A positive minimum raises a smaller QuotaValue up to it: a value of 2 with a
				// minimum of 5 becomes 5.
				if ((QuotaMinValue > 0) && (QuotaValue < QuotaMinValue))
					QuotaValue = QuotaMinValue;
			}
		}

		public int QuotaMaxValue
		{
			get { return (ViewState["QuotaMaxValue"] == null) ? 0 : (int)ViewState["QuotaMaxValue"]; }
			set { ViewState["QuotaMaxValue"] = value; }
		}

		public int ParentQuotaValue
		{
			get { return (ViewState["ParentQuotaValue"] == null) ? 0 : (int)ViewState["ParentQuotaValue"]; }
			set { ViewState["ParentQuotaValue"] = value; }
		}

		public bool QuotaReadOnly
		{
			get { return (ViewState["QuotaReadOnly"] == null) ? false : (bool)ViewState["QuotaReadOnly"]; }
			set
			{
				ViewState["QuotaReadOnly"] = value;
				cxlDomains.Enabled = !value;
			}
		}
		public event EventHandler ValueChanged;
		protected void OnValueChanged()
		{
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				cxlDomains.DataSource = new[]
				                        	{
				                        		new {Text = GetLocalizedString("All.Text"), Value = -1L},
				                        	}.Union(ES.Services.DomainRegistrar.GetPolicyTopLevelDomains()
				                        	        	.Select(o => new {Text = o.Name, Value = o.Flag})).ToArray();
				cxlDomains.DataBind();

				RefreshCheckBoxList();
			}
		}

		private void RefreshCheckBoxList()
		{
			var flags = (long) QuotaValue;
			foreach (System.Web.UI.WebControls.ListItem item in cxlDomains.Items)
			{
				var flag = long.Parse(item.Value);
				// An item is checked when all of its bits are set. A value of -1 has every bit
				// set, so every item is checked, including All (whose value is -1). A value of 0
				// checks none.
				item.Selected = ((flags & flag) == flag);
			}
		}

		protected void cxlDomains_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			var oldValue = QuotaValue;
			// Unchecking All from the all-domains value clears the quota, and checking All sets it
			// to -1. Checking every single domain also yields -1. Otherwise the checked flags are
			// ORed together, so flags 1 and 4 give 5.
			if (oldValue == -1 && !cxlDomains.Items[0].Selected)
			{
				QuotaValue = 0;
			}
			else if (oldValue != -1 && cxlDomains.Items[0].Selected)
			{
				QuotaValue = -1;
			}
			else if (cxlDomains.Items.Cast<System.Web.UI.WebControls.ListItem>().Skip(1).All(o => o.Selected))
			{
				QuotaValue = -1;
			}
			else
				QuotaValue = cxlDomains.Items.Cast<System.Web.UI.WebControls.ListItem>().Skip(1).Any(o => o.Selected)
				             	? (int) cxlDomains.Items.Cast<System.Web.UI.WebControls.ListItem>().Skip(1).Where(o => o.Selected).Select(o => long.Parse(o.Value)).Aggregate((sum, o) => sum | o)
				             	: 0;

			RefreshCheckBoxList();
			OnValueChanged();
		}
	}
}
