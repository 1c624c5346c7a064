/*
 * Binds a provider's settings dictionary to form controls, writes them back, and drives the
 * service's replication options. BindSettings loads each key into its control. It fills the port
 * profile list from the enterprise server before selecting the stored profile, and it stores
 * ReplicaServerId before ToggleControls so the replica server list can mark the current choices.
 * ToggleControls, called by BindSettings and by the selection handlers, shows the row for the
 * chosen replication mode and clears the error rows; in Enabled mode it also rebuilds the replica
 * server list from services of the same provider. SaveSettings writes the controls back, then
 * calls SetUnsetReplication, which registers or removes the replica server through the enterprise
 * server.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Virtualization;
using System.Data;

namespace TalleRex.Portal.ProviderControls
{
	public partial class HyperVSCVMM_Settings : TalleRexControlBase, IHostingServiceProviderSettings
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public string CertificateThumbprint
		{
			get
			{
				return txtCertThumbnail.Text.Trim();
			}
		}


		public bool IsReplicaServer
		{
			get
			{
				// True when the selected radio value equals the name of ReplicaMode.Server,
				// because the list values are stored and compared as enum names.
				return ReplicationModeList.SelectedValue == ReplicaMode.Server.ToString();
			}
		}

		public bool EnabledReplica
		{
			get
			{
                return ReplicationModeList.SelectedValue == ReplicaMode.Enabled.ToString();
            }
		}

		/// <summary>
		/// Comma-separated service ids, such as "3,7". Only BindSettings assigns it, and
		/// GetServices splits it to preselect entries in the replica server list.
		/// </summary>
		public string ReplicaServerId { get; set; }

		private string RemoteServerName
		{
			get
			{
				return null;
			}
		}

		void IHostingServiceProviderSettings.BindSettings(StringDictionary settings)
		{

            txtServerName.Text = settings["ServerName"];
			
			// Compared with Boolean.TrueString, which is what SaveSettings writes through
			// bool.ToString(). A missing key gives null and leaves the box unchecked.
			chkUseStorageSpace.Checked = settings["UseStorageSpaces"] == Boolean.TrueString;



			txtVpsRootFolder.Text = settings["RootFolder"];
			txtExportedVpsPath.Text = settings["ExportedVpsPath"];
			txtCluster.Text = settings["Cluster"];
			chkHighlyAvailable.Checked = settings["HighlyAvailable"] == Boolean.TrueString;
			// The cluster row and its required validator follow the highly-available box, so the
			// cluster name is only validated while it is shown.
			rowCluster.Visible = valRequiredCluster.Enabled = chkHighlyAvailable.Checked;
			divRootFolder.Visible = !chkUseStorageSpace.Checked;
			// Must run before the stored PortProfileId is selected, since the drop-down can only
			// select a value among its bound items.
			BindPortProfiles();


			ddlPortProfile.SelectedValue = settings["PortProfileId"];
			// A missing key yields null from StringDictionary, so replication defaults to
			// Disabled.
			ReplicationModeList.SelectedValue = settings["ReplicaMode"] ?? ReplicaMode.Disabled.ToString();
			txtReplicaPath.Text = settings["ReplicaServerPath"];
			ReplicaServerId = settings["ReplicaServerId"];
			// Runs after ReplicaServerId is set, because in Enabled mode it rebuilds the replica
			// list and marks entries from those ids. It also hides the error rows, so the check
			// below must follow it.
			ToggleControls();

			txtCertThumbnail.Text = settings["ReplicaServerThumbprint"];
			// Selected only after ToggleControls has filled the list.
			ddlReplicaServer.SelectedValue = settings["ReplicaServerId"];


			if (IsReplicaServer && ES.Services.VPS2016.GetReplicaServer(PanelRequest.ServiceId, RemoteServerName) == null)
			{
				ReplicaErrorTr.Visible = true;
			}
		}



		private bool BindPortProfiles()
		{
			try
			{
				// Prepends a "-" entry with an empty Id as the no-profile choice, ahead of the
				// profiles returned for this service.
				ddlPortProfile.DataSource = new[] { new PortProfile { Id = string.Empty, Name = "-" } }.Union(ES.Services.VPS2016.GetPortProfiles(PanelRequest.ServiceId));
				ddlPortProfile.DataBind();
			}
			catch(Exception exception)
			{
				messageBox.ShowErrorMessage("REQUEST_COMPLETE_PORT_PROFILES", exception);
				// False tells btnConnect_Click to skip its success message; the error has already
				// been shown here.
				return false;
			}
			return true;
		}

		void IHostingServiceProviderSettings.SaveSettings(StringDictionary settings)
		{
			settings["ServerName"] = txtServerName.Text;
			settings["UseStorageSpaces"] = chkUseStorageSpace.Checked.ToString();
			settings["RootFolder"] = txtVpsRootFolder.Text.Trim();
			settings["ExportedVpsPath"] = txtExportedVpsPath.Text.Trim();
			settings["Cluster"] = txtCluster.Text;
			settings["HighlyAvailable"] = chkHighlyAvailable.Checked.ToString();
			settings["PortProfileId"] = ddlPortProfile.SelectedValue;
			settings["ReplicaMode"] = ReplicationModeList.SelectedValue;

			settings["ReplicaServerId"] = ddlReplicaServer.SelectedValue;
			settings["ReplicaServerPath"] = txtReplicaPath.Text;
			settings["ReplicaServerThumbprint"] = CertificateThumbprint;

			// Each save also pushes the replication state to the enterprise server, setting or
			// unsetting the replica server.
			SetUnsetReplication();
		}


		private void BindReplicaServices()
		{
			// Cleared first because ToggleControls may call this on many postbacks, and items
			// would otherwise accumulate.
			ddlReplicaServer.Items.Clear();
			var service = ES.Services.Servers.GetServiceInfo(PanelRequest.ServiceId);
			var rawView = ES.Services.Servers.GetRawServicesByGroupName("VPS").Tables[0].DefaultView;
			var currentReplicaServers = GetServices(ReplicaServerId);

			foreach (DataRowView srv in rawView)
			{
				var item = (int) srv["ServiceID"];
				var itemServices = ES.Services.Servers.GetServiceInfo(item);
				// Keeps only services backed by the same provider as the service being edited.
				if (itemServices == null || itemServices.ProviderId != service.ProviderId) continue;

				var settings = ConvertArrayToDictionary(ES.Services.Servers.GetServiceSettings(item));
				// Lists only services configured as replica servers. A service without a
				// ReplicaMode setting gets null here and is skipped.
				if (settings["ReplicaMode"] != ReplicaMode.Server.ToString()) continue;

				var isSelected = false;
				if (currentReplicaServers != null)
				{
					// An entry is preselected when its id appears in the ReplicaServerId list;
					// null lookups from GetServices are ignored.
					isSelected = currentReplicaServers.Any(current => current != null && current.ServiceId == item);
				}
				var li = new ListItem(srv["FullServiceName"].ToString(), item.ToString()) { Selected = isSelected };
				ddlReplicaServer.Items.Add(li);
			}
		}

		private List<ServiceInfo> GetServices(string data)
		{
			// Null or empty input gives null rather than an empty list, and BindReplicaServices
			// checks for that.
			if (String.IsNullOrEmpty(data)) return null;
			var services = new List<ServiceInfo>();
			var items = data.Split(',');
			foreach (var item in items)
			{
				// Each part is looked up separately, so "3,7" gives the infos of services 3 and 7
				// in that order.
				var info = ES.Services.Servers.GetServiceInfo(Utils.ParseInt(item));
				services.Add(info);
			}
			return services;
		}

		private StringDictionary ConvertArrayToDictionary(string[] settings)
		{
			var dic = new StringDictionary();
			foreach (var setting in settings)
			{
				var separatorIndex = setting.IndexOf('=');
				// Splits at the first '=', so a value may itself contain '=': "Path=a=b" gives key
				// "Path" and value "a=b".
				dic.Add(setting.Substring(0, separatorIndex), setting.Substring(separatorIndex + 1));
			}
			return dic;
		}

		// The enterprise server answers the service settings as key/value pairs (esServers/GetServiceSettings).
		private StringDictionary ConvertArrayToDictionary(TalleRex.Providers.Base.Common.KeyValue[] settings) => ConvertArrayToDictionary(settings.Select(s => s.Key + "=" + s.Value).ToArray());

		void ToggleControls()
		{
			EnableReplicaRow.Visible = EnabledReplica;
			IsReplicaServerRow.Visible = IsReplicaServer;
			// Hiding both error rows on every toggle keeps a message from an earlier attempt from
			// lingering.
			ReplicaPathErrorTr.Visible = ReplicaErrorTr.Visible = false;

			if (EnabledReplica)
			{
				BindReplicaServices();
			}
		}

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

		protected void btnSetReplicaServer_Click(object sender, EventArgs e)
		{
			// Toggling first clears old error rows, so only this attempt's result is shown.
			ToggleControls();

			SetUnsetReplication();
		}

		private void SetUnsetReplication()
		{
			// Any mode other than Server, Enabled included, removes the replica server
			// registration.
			if (!IsReplicaServer)
			{
				ES.Services.VPS2016.UnsetReplicaServer(PanelRequest.ServiceId, RemoteServerName);
				return;
			}

			// An empty path shows its error row and skips the enterprise server call.
			if (txtReplicaPath.Text == "")
			{
				ReplicaPathErrorTr.Visible = true;
				return;
			}
			var ret = ES.Services.VPS2016.SetReplicaServer(PanelRequest.ServiceId, RemoteServerName, txtCertThumbnail.Text, txtReplicaPath.Text);
			if (!ret.IsSuccess)
			{
				ReplicaErrorTr.Visible = true;
			}
		}


		protected void chkUseStorageSpace_CheckedChanged(object sender, EventArgs e)
		{
			divRootFolder.Visible = !chkUseStorageSpace.Checked;
		}

		protected void ddlExternalNetworks_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			ToggleControls();
		}

		protected void chkHighlyAvailable_OnCheckedChanged(object sender, EventArgs e)
		{
			rowCluster.Visible = valRequiredCluster.Enabled = chkHighlyAvailable.Checked;
		}

	    protected void btnConnect_Click(object sender, EventArgs e)
	    {
			try
			{
				// A false answer is reported as "Server not found". A true answer rebinds the port
				// profiles, and success is shown only if that rebinding also worked.
				if (ES.Services.VPS2016.ConnectToScmmServer(PanelRequest.ServiceId, txtServerName.Text))
				{
					if (BindPortProfiles())
					{
						messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
					}
				}
				else
				{
					messageBox.ShowErrorMessage("REQUEST_COMPLETE", new Exception("Server not found"));
				}
			}
			catch (Exception exception)
			{
				// Exceptions from the connect call are shown in the message box instead of
				// propagating.
				messageBox.ShowErrorMessage("REQUEST_COMPLETE", exception);
			}
	    }
	}
}
