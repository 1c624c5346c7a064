/*
 * Provides a list box of remote Active Directory users gathered from every remote-AD device of the
 * current organization. Each option keeps the user's display name, device id, principal name and
 * device name as attributes. ASP.NET does not keep ListItem attributes in view state, so
 * SetDDListCollection stores them per item and GetDDListCollection writes them back onto the
 * items. The methods that change the items or their attributes call SetDDListCollection afterwards
 * to keep both in step. GetSelectedAccounts rebuilds users from those attributes without a server
 * call, and Apply is raised by the apply button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class RemoteAdUserSelectorField : System.Web.UI.UserControl
    {
        protected ListBox ddlUsers;
        protected Button btnApply;

        private int _orgId = PanelRequest.ItemID;
        /// <summary>
        /// Package whose "HostedSolution.Devices" quota gates IsRemoteAdAllowed.
        /// </summary>
        private int _packageId = PanelSecurity.PackageId;
        /// <summary>
        /// Filled on first read of DevicesCached and kept for the life of this control instance.
        /// </summary>
        private DeviceInfo[] _devicesCached;

        /// <summary>
        /// Needs both the quota and at least one remote-AD device; reading it triggers the device
        /// lookup.
        /// </summary>
        public bool IsRemoteAdAllowed => PackagesHelper.IsQuotaEnabled(_packageId, "HostedSolution.Devices") && DevicesCached.Any();

        /// <summary>
        /// Kept under a ClientID-prefixed view state key like the other settings below; false when
        /// never set.
        /// </summary>
        public bool DoPostBack
        {
            get
            {
                var val = ViewState[ClientID + "DoPostBack"];
                if (val == null)
                {
                    return false;
                }
                return (bool)val;
            }
            set
            {
                ViewState[ClientID + "DoPostBack"] = value;
            }
        }

        /// <summary>
        /// Defaults to Multiple; Single also makes GetDDLisItems add an empty first option.
        /// </summary>
        public ListSelectionMode SelectionMode
        {
            get
            {
                var val = ViewState[ClientID + "SelectionMode"];
                if (val == null)
                {
                    return ListSelectionMode.Multiple;
                }
                return (ListSelectionMode)val;
            }
            set
            {
                ViewState[ClientID + "SelectionMode"] = value;
            }
        }

        /// <summary>
        /// Defaults to 200 and is applied on every load through the implicit int-to-Unit
        /// conversion, which means pixels.
        /// </summary>
        public int Width
        {
            get
            {
                var val = ViewState[ClientID + "Width"];
                if (val == null)
                {
                    return 200;
                }
                return (int)val;
            }
            set
            {
                ViewState[ClientID + "Width"] = value;
            }
        }

        /// <summary>
        /// When true, each call of GetSelectedAccounts also clears the selection.
        /// </summary>
        public bool AutoResetSelection
        {
            get
            {
                var val = ViewState[ClientID + "AutoResetSelection"];
                if (val == null)
                {
                    return false;
                }
                return (bool)val;
            }
            set
            {
                ViewState[ClientID + "AutoResetSelection"] = value;
            }
        }

        /// <summary>
        /// Goes through GetSelectedAccounts, so with AutoResetSelection on, reading it clears the
        /// selection; null when nothing is selected.
        /// </summary>
        public RemoteAdUser SelectedAccount => GetSelectedAccounts().FirstOrDefault();

        /// <summary>
        /// Preselected by BindAccounts when above zero; it must be set before the first load.
        /// </summary>
        public int SelectedAccountId { get; set; }

        public bool AllowManyControlsOnPage { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterStatusScript();

            // Called for its side effect of putting the saved attributes back onto the items
            // restored from view state.
            GetDDListCollection();
            ddlUsers.SelectionMode = SelectionMode;
            ddlUsers.Width = Width;
            if (!IsPostBack)
            {
                // On postbacks the items come from view state; binding again would replace them
                // and drop the posted selection.
                BindAccounts();
            }
        }

        private void RegisterStatusScript()
        {
            Page.ClientScript.RegisterClientScriptInclude("chosen", ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        /// <summary>
        /// Saves the accounts' display texts in view state, then flags the current items whose
        /// value equals one of the account ids.
        /// </summary>
        public void SetDisabledAccounts(RemoteAdUser[] accounts)
        {
            ViewState[ClientID + "DisabledAccounts"] = accounts.Select(GetDisplayText).ToArray();
            BindDisabledAccounts(accounts);
        }

        /// <summary>
        /// Falls back to the principal name when the display name is empty or whitespace.
        /// </summary>
        private string GetDisplayText(RemoteAdUser user)
        {
            return string.IsNullOrWhiteSpace(user.DisplayName)
                ? user.UserPrincipalName
                : user.DisplayName;
        }

        public string[] GetDisabledAccounts()
        {
            var val = ViewState[ClientID + "DisabledAccounts"];
            if (val == null)
            {
                return new string[0];
            }
            return (string[])val;
        }

        protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies each posted selection state onto the item at the same index, then saves the
            // attributes again.
            var lstTarget = ((ListBox)sender).Items.Cast<ListItem>().ToArray();
            var items = GetDDListCollection();
            for (int i = 0; i < lstTarget.Length; i++)
            {
                items[i].Selected = lstTarget[i].Selected;
            }

            SetDDListCollection(items);
        }


        public void SetSelectedItem(RemoteAdUser item)
        {
            if (item == null)
            {
                return;
            }

            SetSelectedItem(item.Id);
        }

        /// <summary>
        /// Selects the first item whose value equals id and leaves the others as they are, so
        /// repeated calls build up a multiple selection. The items are then put back into the list
        /// and their attributes saved.
        /// </summary>
        public void SetSelectedItem(int id)
        {
            var items = GetDDListCollection();
            foreach (var li in items)
            {
                if (li.Value == id.ToString())
                {
                    li.Selected = true;
                    break;
                }
            }
            ddlUsers.Items.Clear();

            ddlUsers.Items.AddRange(items);
            SetDDListCollection(items);
        }


        /// <summary>
        /// Each user is selected by id; null entries are skipped by the single-user overload.
        /// </summary>
        public void SetSelectedItems(RemoteAdUser[] items)
        {
            foreach (var item in items)
            {
                SetSelectedItem(item);
            }
        }


        /// <summary>
        /// Builds users from each selected option's value and attributes; the empty placeholder of
        /// single mode is skipped because its value is empty. Missing attributes become 0 or an
        /// empty string.
        /// </summary>
        public List<RemoteAdUser> GetSelectedAccounts()
        {
            var accounts = new List<RemoteAdUser>();
            foreach (ListItem li in GetDDListCollection())
            {
                if (li.Selected && !string.IsNullOrEmpty(li.Value))
                {
                    accounts.Add(new RemoteAdUser
                    {
                        Id = string.IsNullOrEmpty(li.Value) ? 0 : Convert.ToInt32(li.Value),
                        DisplayName = string.IsNullOrEmpty(li.Attributes["DisplayName"]) ? string.Empty : li.Attributes["DisplayName"],
                        DeviceId = string.IsNullOrEmpty(li.Attributes["DeviceId"]) ? 0 : Convert.ToInt32(li.Attributes["DeviceId"]),
                        UserPrincipalName = string.IsNullOrEmpty(li.Attributes["UserPrincipalName"]) ? string.Empty : li.Attributes["UserPrincipalName"]
                    });
                }
            }

            // Reset comes after the list is built, so the returned users still reflect the
            // selection.
            if (AutoResetSelection)
            {
                ResetDDList();
            }
            return accounts;
        }

        private void ResetDDList()
        {
            foreach (ListItem li in ddlUsers.Items)
            {
                li.Selected = false;
            }
        }

        /// <summary>
        /// Sets the disabled attribute on items whose value matches an account id and removes it
        /// from the rest, so each call replaces the earlier disabled set.
        /// </summary>
        private void BindDisabledAccounts(RemoteAdUser[] accounts)
        {
            if (accounts == null)
            {
                return;
            }
            var items = GetDDListCollection();
            foreach (var item in items)
            {
                if (accounts.Any(a => string.Equals(a.Id.ToString(), item.Value)))
                {
                    item.Attributes.Add("disabled", "disabled");
                }
                else
                {
                    item.Attributes.Remove("disabled");
                }
            }

            SetDDListCollection(items);
        }

        /// <summary>
        /// Depends on the saved array having the same order and length as ddlUsers.Items; each
        /// entry is an array of [name, value] pairs. Returns all items once restored.
        /// </summary>
        private ListItem[] GetDDListCollection()
        {
            var lstItemAttribs = (object[])ViewState[ClientID + "ddItems"];

            if (lstItemAttribs != null)
            {
                var li = 0;
                foreach (ListItem item in ddlUsers.Items)
                {
                    var attribs = (string[][])lstItemAttribs[li++];

                    foreach (var attrib in attribs)
                    {
                        item.Attributes[attrib[0]] = attrib[1];
                    }
                }
            }

            return ddlUsers.Items.Cast<ListItem>().ToArray();
        }

        /// <summary>
        /// Makes one service call per remote-AD device, replaces the items and saves their
        /// attributes before selecting or disabling. Users mapped to another account are disabled:
        /// with current account 7, a user mapped to 9 is disabled, while users mapped to 7 or to 0
        /// stay selectable.
        /// </summary>
        public void BindAccounts()
        {
            var accounts = DevicesCached.Select(d => ES.Services.WindowsAgent.GetRemoteAdUsersPaged(d.ID, true, null, null, null, 0, int.MaxValue, false)).SelectMany(up => up.Items).ToArray();
            var items = GetDDLisItems(accounts);

            ddlUsers.Items.Clear();
            ddlUsers.Items.AddRange(items);
            SetDDListCollection(items);

            if (SelectedAccountId > 0)
            {
                SetSelectedItem(SelectedAccountId);
            }

            SetDisabledAccounts(accounts.Where(a => a.MappedAccountId > 0 && !(a.MappedAccountId == PanelRequest.AccountID)).ToArray());
        }

        private DeviceInfo[] DevicesCached
        {
            get
            {
                if (_devicesCached == null)
                {
                    // One page with int.MaxValue rows, filtered to devices flagged IsRemoteAd.
                    _devicesCached = ES.Services.WindowsAgent.GetDevicesPaged(PanelRequest.ItemID, null, null, null, 0, int.MaxValue, false, -1).Items.Where(d => d.IsRemoteAd).ToArray();
                }
                return _devicesCached;
            }
        }

        private ListItem[] GetDDLisItems(RemoteAdUser[] accounts)
        {
            var items = new List<ListItem>();
            if (SelectionMode == ListSelectionMode.Single)
            {
                items.Add(new ListItem());
            }
            var disabled = GetDisabledAccounts();
            foreach (var account in accounts)
            {
                var item = new ListItem
                {
                    Text = GetDisplayText(account),
                    Value = account.Id.ToString()
                };
                item.Attributes.Add("DisplayName", account.DisplayName);
                item.Attributes.Add("DeviceId", account.DeviceId.ToString());
                item.Attributes.Add("UserPrincipalName", account.UserPrincipalName);
                var catName = DevicesCached.FirstOrDefault(d => d.ID == account.DeviceId)?.Name;
                // Name of the device the user came from; null when that device is not in the
                // cache.
                item.Attributes.Add("data-category", catName);

                // Compares the account id against the values saved by SetDisabledAccounts.
                if (disabled.Contains(account.Id.ToString()))
                {
                    item.Attributes.Add("disabled", "disabled");
                }


                items.Add(item);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Snapshots each item's attributes as [name, value] pairs, in item order, which
        /// GetDDListCollection later relies on.
        /// </summary>
        private void SetDDListCollection(ListItem[] items)
        {
            var lstItemAttribs = new object[items.Length];
            var li = 0;
            foreach (var item in items)
            {
                var count = 0;
                var arr = new string[item.Attributes.Count][];
                foreach (var key in item.Attributes.Keys)
                {
                    arr[count++] = new[] { key.ToString(), item.Attributes[key.ToString()] };
                }
                lstItemAttribs[li++] = arr;
            }

            ViewState[ClientID + "ddItems"] = lstItemAttribs;
        }

        /// <summary>
        /// Raised unchanged by the apply button; handlers read the selection through
        /// GetSelectedAccounts or SelectedAccount.
        /// </summary>
        public event EventHandler Apply;

        protected void btnApply_OnClick(object sender, EventArgs e)
        {
            Apply?.Invoke(this, e);
        }
    }
}
