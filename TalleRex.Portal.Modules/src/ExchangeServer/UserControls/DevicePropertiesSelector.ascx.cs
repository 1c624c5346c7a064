/*
 * Builds a filter dropdown of device properties and keeps the user's choice in a hidden field that
 * the page reads back through SelectedValue. On every load it registers a client script, reads the
 * location and online-only filters from the raw posted form, then calls LoadDevices and BindMenu
 * in that order, because the menu is built from the list that LoadDevices fills. The browser-side
 * BootstrapMenuListSelect function writes the clicked item's value into hdMenuSelectedValue.
 * During an async postback the UpdatePanel is refreshed so the rebuilt menu reaches the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.Code.Modules;
using TalleRex.Portal.Code.UserControls;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class DevicePropertiesSelector : TalleRexControlBase
    {
        protected UpdatePanel tblDeviceProperties;
        protected HtmlGenericControl ddl;
        protected TalleRex.Portal.SkinControls.Bootstrap.SmartAdminMenu BootstrapMenu1;
        protected HtmlInputHidden uiError;
        /// <summary>
        /// Filled only by the client-side select script; SelectedValue returns whatever it last
        /// wrote.
        /// </summary>
        protected HtmlInputHidden hdMenuSelectedValue;
        protected Button btnRefresh;

        /// <summary>
        /// Replaced on each load by LoadDevices; BindMenu reads it, so BindMenu must run after
        /// LoadDevices.
        /// </summary>
        public List<DevicePropertyDropdownModel> Devices { get; set; } = new List<DevicePropertyDropdownModel>();
        public string OnClientSelect { get; set; } = "";

        public string SelectedValue { get => hdMenuSelectedValue.Value; }
        /// <summary>
        /// These initializers run when the control is constructed, so they take the organization
        /// and package of the current request.
        /// </summary>
        int _orgId = PanelRequest.ItemID;
        int _packageId = PanelSecurity.PackageId;
        /// <summary>
        /// -1 means no location filter. It stays -1 when no location field was posted or its value
        /// is empty.
        /// </summary>
        int _locId = -1;
        bool _onlineOnly = false;

        public ScriptManager PageScripManager => ScriptManager.GetCurrent(Page);

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Shows the clicked link's HTML plus a caret in the dropdown header and marks only
                // that item active. It stores the item's index in hdSelectedIndex and its value in
                // hdMenuSelectedValue, then fires change so other client code can react.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "BootstrapDropDownList",
                @"<script type=""text/javascript"">
function BootstrapMenuListSelect(link)
{
    if (typeof DisableProgressDialog == 'function') { 
      DisableProgressDialog(); 
    }
    caret = $('<b></b>');
    caret.addClass('caret');
    a = $(link); 
    li = a.parent();
    ul = li.parent(); 
    ddl = ul.closest('[id*=ddl]');
    hd = ddl.children('[id*=hdSelectedIndex]'); 
    btn = ddl.find('li.dropdown'); 
    lit = btn.children('a').first(); 
    hdval = ddl.children('[id*=hdMenuSelectedValue]');
    index = li.index();
    itemvalue = li.attr('value');
    lit.html(a.html());
    lit.append(caret);
    ul.children().removeClass('active');
    ddl.find('li').removeClass('active');
    li.addClass('active');
    hd.val(index);
    hdval.val(itemvalue).trigger('change');
}
</script>", false);

                // The location dropdown belongs to another control, so its posted key carries a
                // naming-container prefix; matching both fragments finds it without knowing the
                // full client ID.
                var suffix = Request.Form.AllKeys.FirstOrDefault(x => x.Contains("OrganizationLocationId") && x.Contains("ddlLocation"));
                if (!string.IsNullOrEmpty(suffix))
                {
                    string rawLocId = Request.Form[suffix];
                    // A non-numeric value makes int.Parse throw, which the catch below turns into
                    // the "Filter failed." message.
                    _locId = string.IsNullOrEmpty(rawLocId) ? -1 : int.Parse(rawLocId);
                }

                var searchSuffix = Request.Form.AllKeys.FirstOrDefault(x => x.Contains("chkOnlineOnly"));
                if (!string.IsNullOrEmpty(searchSuffix))
                {
                    string tempOnline = Request.Form[searchSuffix];
                    // Accepts "true"/"false" and falls back to the HTML checkbox value "on". An
                    // unchecked box posts no key at all, so _onlineOnly keeps its false default.
                    if (!bool.TryParse(tempOnline, out _onlineOnly))
                    {
                        _onlineOnly = tempOnline == "on" ? true : false;
                    }
                }

                LoadDevices();
                BindMenu();

                // Only a partial render needs the explicit Update call; a full postback renders
                // the panel anyway.
                if (PageScripManager.IsInAsyncPostBack)
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "temp", "<script type='text/javascript'>setMenuItem();</script>", false);
                    tblDeviceProperties.Update();
                }
            }
            catch (Exception)
            {
                // Any failure in parsing, loading or binding leaves the menu as it was and reports
                // through this hidden field.
                uiError.Value = "Filter failed.";
            }
        }

        public void LoadDevices()
        {
            DevicesHelper dh = new DevicesHelper();
            // The organization ID is passed twice, once as an int and once as its string form.
            IEnumerable<DevicePropertyDropdownModel> list = dh.GetFilterPropertiesCustomerDevices(_orgId, _orgId.ToString(), _onlineOnly, _locId);
            Devices = list.ToList();
        }
        public void BindMenu()
        {
            BootstrapMenu1.Items.Clear();

            var defaultItem = new System.Web.UI.WebControls.MenuItem();
            var dynamicItem = new System.Web.UI.WebControls.MenuItem();
            // The "All" entry's count is the Count of the first device entry. With entries
            // counting 12 and 5 it shows All(12); an empty list shows All(0).
            var allCount = Devices.Count > 0 ? Devices[0].Count : 0;
            defaultItem.Text = dynamicItem.Text = $"{GetTextByKey((int)DevicePropertyFilter.All)}<strong>({allCount})</strong>";
            defaultItem.Value = DevicePropertyFilter.All.ToString();

            foreach (var chi in Devices)
            {
                var chiValue = GetTextByKey(chi.Value);

                // The label comes from GetTextByKey, so a Value outside 0–4 or not an int gives a
                // null label and only the count shows. The menu value is the HTML-encoded Name.
                var mi = new MenuItem($"{chiValue} <strong>({chi.Count})</strong>", HttpUtility.HtmlEncode(chi.Name));
                if (chi.Items != null)
                {
                    // A parent with sub-items gets a no-op link so clicking it opens the sub-menu
                    // instead of navigating. Each sub-item is labelled and valued from its own
                    // encoded Name and Value.
                    mi.NavigateUrl = "javascript:void(0);";
                    chi.Items.ToList().ForEach(v =>
                    {
                        var subItem = new MenuItem($"{HttpUtility.HtmlEncode(v.Name)} <strong>({v.Count})</strong>", HttpUtility.HtmlEncode(v.Value), null, "javascript:void(0);");
                        mi.ChildItems.Add(subItem);
                    });
                }
                defaultItem.ChildItems.Add(mi);
            }
            BootstrapMenu1.Items.Add(defaultItem);
            BootstrapMenu1.DataBind();
        }

        /// <summary>
        /// Maps the integer filter keys 0–4 to display text and returns null for any other key or
        /// any non-int.
        /// </summary>
        private string GetTextByKey(object key)
        {
            if (key is int)
            {
                switch ((int)key)
                {
                    case 0:
                        return "All";
                    case 1:
                        return "External IPv4";
                    case 2:
                        return "Agent Version";
                    case 3:
                        return "Operating System";
                    case 4:
                        return "External IPv6";
                    default:
                        break;
                }
            }
            return null;
        }
    }
}
