/*
 * Edits a service's partner username and password. When a password is already stored, BindSettings
 * hides the password box and its validator and shows a ticked "use existing" checkbox; unticking
 * it brings them back. SaveSettings fetches the service's current settings from the enterprise
 * server. If the checkbox is ticked, it copies the stored password through unchanged, so the
 * password need not be shown or retyped.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ProviderControls
{
	public class ExchangeOnline_Settings : TalleRexControlBase, IHostingServiceProviderSettings
	{
		#region Controls

		protected SimpleMessageBox wspMessageBox;

		protected Localize locPartnerUsername;
		protected TextBox txtPartnerUsername;
		protected RequiredFieldValidator RequiredFieldValidator7;

		protected Localize locPartnerPassword;
		protected PasswordControl txtPartnerPassword;
		protected RequiredFieldValidator reqPartnerPassword;
		protected CheckBox chkPartnerPasswordUseExisting;

		#endregion

		public void BindSettings(StringDictionary settings)
		{
			txtPartnerUsername.Text = settings["PartnerUsername"];
			// A stored password is never sent to the page. The ticked checkbox is what later tells
			// SaveSettings to reuse it.
			if (!string.IsNullOrEmpty(settings["PartnerPassword"]))
			{
				txtPartnerPassword.Visible = reqPartnerPassword.Enabled = false;
				chkPartnerPasswordUseExisting.Visible = true;
				chkPartnerPasswordUseExisting.Checked = true;
				return;
			}
			// With nothing stored there is nothing to reuse, so only the box and its validator
			// remain.
			chkPartnerPasswordUseExisting.Visible = false;
		}

		public void SaveSettings(StringDictionary settings)
		{
			settings["PartnerUsername"] = txtPartnerUsername.Text;
			// These are the settings currently stored for the service in PanelRequest.ServiceId.
			// They are read only to recover PartnerPassword.
			var serviceSettings = ES.Services.Servers.GetServiceSettings(PanelRequest.ServiceId);
			var settingsDictionary = ConvertArrayToDictionary(serviceSettings);

			if (chkPartnerPasswordUseExisting.Checked)
			{
				settings["PartnerPassword"] = settingsDictionary["PartnerPassword"];
				return;
			}
			settings["PartnerPassword"] = txtPartnerPassword.Text;
		}

		protected void chkPartnerPasswordUseExisting_OnCheckedChanged(object sender, EventArgs e)
		{
			// Ticked means "reuse the stored password", so the box is hidden and not required.
			// Unticked shows the box and makes it required.
			txtPartnerPassword.Visible  = reqPartnerPassword.Enabled = !chkPartnerPasswordUseExisting.Checked;
		}

		public StringDictionary ConvertArrayToDictionary(string[] settings)
		{
			var dictionary = new StringDictionary();
			foreach (var item in settings)
			{
				// The item is split at the first '=' only, so a value may contain '='. For
				// example, "a=b=c" gives key "a" and value "b=c". StringDictionary keys are
				// case-insensitive, and Add throws on a key that is already present.
				var delimiterInd = item.IndexOf('=');
				dictionary.Add(item.Substring(0, delimiterInd), item.Substring(delimiterInd + 1));
			}

			return dictionary;
		}

		// The enterprise server answers the service settings as key/value pairs (esServers/GetServiceSettings).
		public StringDictionary ConvertArrayToDictionary(TalleRex.Providers.Base.Common.KeyValue[] settings) => ConvertArrayToDictionary(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(settings, s => s.Key + "=" + s.Value)));
	}
}
