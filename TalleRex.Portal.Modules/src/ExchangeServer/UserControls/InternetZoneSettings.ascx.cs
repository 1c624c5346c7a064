/*
 * Converts between a JSON string and four logon dropdowns, one per zone: intranet, trusted,
 * internet and restricted. Reading Value builds a settings object from the dropdowns and
 * serializes it. Assigning Value deserializes it and pushes each zone's logon back into its
 * dropdown. The "-" item stands for no value in both directions, so a string that is read and then
 * assigned back selects the same items.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class InternetZoneSettings : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public string Value
        {
            get
            {
                TalleRex.Providers.WinAgent.InternetZoneSettings settings = new Providers.WinAgent.InternetZoneSettings();
                // A "-" selection becomes a null Logon. Any other item value must parse as an
                // integer, which is cast straight to the logon enum, so "2" gives the member whose
                // value is 2.
                settings.Intranet.Logon = ddlLogonIntranet.SelectedValue == "-" ? (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon?)null : (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon)int.Parse(ddlLogonIntranet.SelectedValue);
                settings.Trusted.Logon = ddlLogonTrusted.SelectedValue == "-" ? (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon?)null : (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon)int.Parse(ddlLogonTrusted.SelectedValue);
                settings.Internet.Logon = ddlLogonInternet.SelectedValue == "-" ? (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon?)null : (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon)int.Parse(ddlLogonInternet.SelectedValue);
                settings.Restricted.Logon = ddlLogonRestricted.SelectedValue == "-" ? (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon?)null : (TalleRex.Providers.WinAgent.InternetZoneSettingsLogon)int.Parse(ddlLogonRestricted.SelectedValue);
                return JsonConvert.SerializeObject(settings);
            }
            set
            {
                // A null or empty string yields no settings object, and the lines below treat that
                // the same as a missing zone or logon by setting the dropdown to "-".
                var s = string.IsNullOrEmpty(value) ? null : JsonConvert.DeserializeObject<TalleRex.Providers.WinAgent.InternetZoneSettings>(value);

                ddlLogonIntranet.SelectedValue = s == null || s.Intranet == null || !s.Intranet.Logon.HasValue ? "-" : ((int)s.Intranet.Logon.Value).ToString();
                ddlLogonTrusted.SelectedValue = s == null || s.Trusted == null || !s.Trusted.Logon.HasValue ? "-" : ((int)s.Trusted.Logon.Value).ToString();
                ddlLogonInternet.SelectedValue = s == null || s.Internet == null || !s.Internet.Logon.HasValue ? "-" : ((int)s.Internet.Logon.Value).ToString();
                ddlLogonRestricted.SelectedValue = s == null || s.Restricted == null || !s.Restricted.Logon.HasValue ? "-" : ((int)s.Restricted.Logon.Value).ToString();
            }
        }
    }
}
