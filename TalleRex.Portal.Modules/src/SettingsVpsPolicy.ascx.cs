/*
 * Edits the VPS policy settings. BindSettings copies plain values into text boxes and radio lists.
 * It also turns the stored OS-template and DVD-library XML, through ConfigFile, into item lists
 * bound to two repeaters. SaveSettings rebuilds those lists from the current repeater rows and
 * serializes them back to XML. The add and remove buttons also read every row before changing the
 * list and binding it again, so edits typed into other rows survive the postback.
 */
using TalleRex.Extensions;
using TalleRex.Providers.Virtualization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public class SettingsVpsPolicy : TalleRexControlBase, IUserSettingsEditorControl
	{
		protected ValidationSummary ValidationSummary;
		protected CollapsiblePanel secAdministratorPassword;
		protected Panel AdministratorPasswordPanel;
		protected Label lblPasswordPolicy;
		protected PasswordPolicyEditor adminPasswordPolicy;
		protected Localize locProcessorSettings;
		protected Localize locCpuReserve;
		protected TextBox txtCpuReserve;
		protected RequiredFieldValidator CpuReserveValidator;
		protected Localize locCpuLimit;
		protected TextBox txtCpuLimit;
		protected RequiredFieldValidator CpuLimitValidator;
		protected Localize locCpuWeight;
		protected TextBox txtCpuWeight;
		protected RequiredFieldValidator CpuWeightValidator;
		protected Localize locTemplates;
		protected Localize locOSTemplatesPath;
		protected TextBox txtOSTemplatesPath;
		protected RequiredFieldValidator TemplatesPathValidator;
		protected SkinControls.SimpleButton btnAddOsTemplate;
		protected Repeater repOsTemplates;
		protected Localize locDvdLibrary;
		protected Localize locDvdIsoPath;
		protected TextBox txtDvdLibraryPath;
		protected RequiredFieldValidator DvdLibraryPathValidator;
		protected SkinControls.SimpleButton btnAddDvd;
		protected Repeater repDvdLibrary;
		protected Localize locVhd;
		protected Localize locDiskType;
		protected RadioButtonList radioVirtualDiskType;
		protected Localize locHostname;
		protected Localize locHostnamePattern;
		protected TextBox txtHostnamePattern;
		protected RequiredFieldValidator HostnamePatternValidator;
		protected Localize locPatternText;
		protected Localize locStartAction;
		protected Localize locStartOptionsText;
		protected RadioButtonList radioStartAction;
		protected Localize locStartupDelayText;
		protected Localize locStartupDelay;
		protected TextBox txtStartupDelay;
		protected Localize locSeconds;
		protected RequiredFieldValidator StartupDelayValidator;
		protected Localize locStopAction;
		protected Localize locStopActionText;
		protected RadioButtonList radioStopAction;

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public void BindSettings(UserSettings settings)
		{
			ModuleTitleName("SettingsVpsPolicy");

			adminPasswordPolicy.Value = settings["AdministratorPasswordPolicy"];
			ModuleTitleName("SettingsVpsPolicy");

			txtCpuLimit.Text = settings["CpuLimit"];
			txtCpuReserve.Text = settings["CpuReserve"];
			txtCpuWeight.Text = settings["CpuWeight"];

			//os templates
			txtOSTemplatesPath.Text = settings["OsTemplatesPath"];
			// ConfigFile parses the stored XML into LibraryItems. GetConfigXml builds the same
			// format in reverse.
			ConfigFile c = new ConfigFile(settings["OsTemplates"]);
			repOsTemplates.DataSource = c.LibraryItems;
			repOsTemplates.DataBind();

			//os templates | dvd
			txtDvdLibraryPath.Text = settings["DvdLibraryPath"];
			c = new ConfigFile(settings["DvdLibrary"]);
			repDvdLibrary.DataSource = c.LibraryItems;
			repDvdLibrary.DataBind();

			// The stored value has to match one of the list's item values, because ListControl
			// rejects any other value with an ArgumentOutOfRangeException.
			radioVirtualDiskType.SelectedValue = settings["VirtualDiskType"];

			//naming convention
			txtHostnamePattern.Text = settings["HostnamePattern"];

			//configure startup settings
			radioStartAction.SelectedValue = settings["StartAction"];
			txtStartupDelay.Text = settings["StartupDelay"];

			//configure shutdown settings
			radioStopAction.SelectedValue = settings["StopAction"];

			ToggleControls();
		}

		public void SaveSettings(UserSettings settings)
		{
			settings["AdministratorPasswordPolicy"] = adminPasswordPolicy.Value;

			// Only required-field validators guard these boxes, so any non-empty trimmed text is
			// stored as it is.
			settings["CpuLimit"] = txtCpuLimit.Text.Trim();
			settings["CpuReserve"] = txtCpuReserve.Text.Trim();
			settings["CpuWeight"] = txtCpuWeight.Text.Trim();

			//os templates
			settings["OsTemplates"] = GetConfigXml(GetOsTemplates());
			settings["OsTemplatesPath"] = txtOSTemplatesPath.Text.Trim();

			//dvd
			settings["DvdLibrary"] = GetConfigXml(GetDvds());
			settings["DvdLibraryPath"] = txtDvdLibraryPath.Text.Trim();

			settings["VirtualDiskType"] = radioVirtualDiskType.SelectedValue;

			//naming convention
			settings["HostnamePattern"] = txtHostnamePattern.Text.Trim();

			//startup settings
			settings["StartAction"] = radioStartAction.SelectedValue;
			// The delay is parsed as an integer with 0 given as the default, so " 30 " is stored
			// as "30".
			settings["StartupDelay"] = Utils.ParseInt(txtStartupDelay.Text.Trim(), 0).ToString();

			//shutdown settings
			settings["StopAction"] = radioStopAction.SelectedValue;
		}

		private List<ServiceInfo> GetServices(string data)
		{
			if (String.IsNullOrEmpty(data))
				return null;

			List<ServiceInfo> services = new List<ServiceInfo>();
			foreach (string serviceId in data.Split(','))
			{
				ServiceInfo service = ES.Services.Servers.GetServiceInfo(Utils.ParseInt(serviceId));
				services.Add(service);
			}
			return services;
		}

		private StringDictionary ConvertArrayToDictionary(string[] settings)
		{
			StringDictionary dict = new StringDictionary();
			foreach (string setting in settings)
			{
				var pos = setting.IndexOf('=');
				dict.Add(setting.Substring(0, pos), setting.Substring(pos + 1));
			}
			return dict;
		}

		private void ToggleControls()
		{


		}

		#region Event Handlers

		protected void radioServer_SelectedIndexChanged(object sender, EventArgs e)
		{
			ToggleControls();

		}

		protected void ddlPrivateNetworkFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			ToggleControls();
		}

		protected void ddlManageNicConfig_SelectedIndexChanged(object sender, EventArgs e)
		{
			ToggleControls();
		}

		protected void ddlManagementNetworks_SelectedIndexChanged(object sender, EventArgs e)
		{
			ToggleControls();
		}
		#endregion

		#region Templates

		protected void btnAddOsTemplate_Click(object sender, EventArgs e)
		{
			// Current rows are read first so that unsaved edits are kept. The new, empty
			// LibraryItem then appears as a blank last row.
			List<LibraryItem> templates = GetOsTemplates();
			templates.Add(new LibraryItem());
			RebindOsTemplate(templates);
		}

		protected void btnRemoveOsTemplate_OnCommand(object sender, CommandEventArgs e)
		{
			List<LibraryItem> templates = GetOsTemplates();
			// CommandArgument is used as a list index. GetOsTemplates keeps repeater order, so the
			// index points at the clicked row.
			templates.RemoveAt(Convert.ToInt32(e.CommandArgument));
			RebindOsTemplate(templates);
		}

		private List<LibraryItem> GetOsTemplates()
		{
			List<LibraryItem> templates = new List<LibraryItem>();

			foreach (RepeaterItem item in repOsTemplates.Items)
			{
				LibraryItem template = new LibraryItem();
				template.Name = GetTextBoxText(item, "txtTemplateName");
				template.Path = GetTextBoxText(item, "txtTemplateFileName");
				int procVol;
				// TryParse leaves 0 when the text is empty or not numeric, so such a volume is
				// stored as 0.
				int.TryParse(GetTextBoxText(item, "txtProcessVolume"), out procVol);
				template.ProcessVolume = procVol;
				template.LegacyNetworkAdapter = GetCheckBoxValue(item, "chkLegacyNetworkAdapter");
				// Remote desktop is set to true for every template, whatever the row shows.
				template.RemoteDesktop = true;
				template.ProvisionComputerName = GetCheckBoxValue(item, "chkCanSetComputerName");
				template.ProvisionAdministratorPassword = GetCheckBoxValue(item, "chkCanSetAdminPass");
				template.ProvisionNetworkAdapters = GetCheckBoxValue(item, "chkCanSetNetwork");

				// For "a.inf; b.inf;;", the empty entries are dropped to give "a.inf" and "
				// b.inf", and trimming then gives "a.inf" and "b.inf".
				string[] list = GetTextBoxText(item, "txtSysprep").Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
				template.SysprepFiles = list.Select(s => s.Trim()).ToArray();

				templates.Add(template);
			}

			return templates;
		}

		private void RebindOsTemplate(List<LibraryItem> templates)
		{
			repOsTemplates.DataSource = templates;
			repOsTemplates.DataBind();
		}

		private string GetConfigXml(List<LibraryItem> items)
		{
			return new ConfigFile(items.ToArray()).Xml;
		}

		private string GetTextBoxText(RepeaterItem item, string name)
		{
			// The ID is looked up inside one repeater row, so the name has to match a control ID
			// in the repeater's item template.
			var textBox = item.FindControl(name) as TextBox;
			return textBox.Text;
		}

		private bool GetCheckBoxValue(RepeaterItem item, string name)
		{
			var chkBox = item.FindControl(name) as CheckBox;
			return chkBox.Checked;
		}
		#endregion

		#region DVD
		/// <summary>
		/// This works like the OS-template add: read all rows, append a blank item, bind again.
		/// </summary>
		protected void btnAddDvd_Click(object sender, EventArgs e)
		{
			List<LibraryItem> dvds = GetDvds();
			dvds.Add(new LibraryItem());
			RebindDvds(dvds);
		}

		protected void btnRemoveDvd_OnCommand(object sender, CommandEventArgs e)
		{
			List<LibraryItem> dvds = GetDvds();
			// The index in CommandArgument follows the row order that GetDvds keeps.
			dvds.RemoveAt(Convert.ToInt32(e.CommandArgument));
			RebindDvds(dvds);
		}

		private List<LibraryItem> GetDvds()
		{
			List<LibraryItem> dvds = new List<LibraryItem>();

			// DVD rows carry only name, description and path, and all other LibraryItem fields
			// keep their defaults.
			foreach (RepeaterItem item in repDvdLibrary.Items)
			{
				LibraryItem dvd = new LibraryItem();
				dvd.Name = GetTextBoxText(item, "txtDvdName");
				dvd.Description = GetTextBoxText(item, "txtDvdDescription");
				dvd.Path = GetTextBoxText(item, "txtDvdFileName");

				dvds.Add(dvd);
			}

			return dvds;
		}

		private void RebindDvds(List<LibraryItem> dvds)
		{
			repDvdLibrary.DataSource = dvds;
			repDvdLibrary.DataBind();
		}

		#endregion
	}
}
