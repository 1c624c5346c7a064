<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ProviderControls.HyperVSCVMM_Settings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:ValidationSummary ID="ValidationSummary" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locHyperVServer" runat="server" Text="Hyper VServer" />
<asp:Localize ID="locServerRemote" runat="server" Text="Server Remote" />
<div id="ServerNameRow" runat="server"></div>
<asp:Localize ID="locServerName" runat="server" Text="Server Name" />
<asp:TextBox ID="txtServerName" runat="server" />
<tr:SimpleButton ID="btnConnect" runat="server" Text="Connect" OnClick="btnConnect_Click" />
<asp:Localize ID="locGeneralSettings" runat="server" Text="General Settings" />
<asp:Localize ID="locUseStorageSpace" runat="server" Text="Use Storage Space" />
<tr:SimpleCheckBox ID="chkUseStorageSpace" runat="server" OnCheckedChanged="chkUseStorageSpace_CheckedChanged" AutoPostBack="true" />
<div id="divRootFolder" runat="server">
<asp:Localize ID="locVpsRootFolder" runat="server" Text="Vps Root Folder" />
<asp:TextBox ID="txtVpsRootFolder" runat="server" />
<asp:RequiredFieldValidator ID="RootFolderValidator" runat="server" ControlToValidate="txtVpsRootFolder" ErrorMessage="Enter the VPS root folder" />
<asp:Localize ID="locFolderVariables" runat="server" Text="Folder Variables" />
<asp:Localize ID="locExportedVpsPath" runat="server" Text="Exported Vps Path" />
<asp:TextBox ID="txtExportedVpsPath" runat="server" />
<asp:RequiredFieldValidator ID="ExportedVpsPathValidator" runat="server" ControlToValidate="txtExportedVpsPath" ErrorMessage="Enter the exported VPS path" />
</div>
<asp:Localize ID="locHighlyAvailable" runat="server" Text="Highly Available" />
<tr:SimpleCheckBox ID="chkHighlyAvailable" OnCheckedChanged="chkHighlyAvailable_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="rowCluster" runat="server">
<asp:Localize ID="locCluster" runat="server" Text="Cluster" />
<asp:TextBox ID="txtCluster" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredCluster" runat="server" ControlToValidate="txtCluster" ErrorMessage="Enter the cluster" />
</div>
<asp:Localize ID="locReplication" runat="server" Text="Replication" />
<asp:RadioButtonList ID="ReplicationModeList" runat="server" />
<div id="EnableReplicaRow" runat="server">
<asp:Localize ID="locReplicaServer" runat="server" Text="Replica Server" />
<tr:BootstrapDropDownList ID="ddlReplicaServer" runat="server" />
<asp:RequiredFieldValidator ID="ReplicaServerValidator" runat="server" ControlToValidate="ddlReplicaServer" ErrorMessage="Select the replica server" />
</div>
<asp:Label ID="locEnableReplicaError" runat="server" Text="Enable Replica Error" />
<div id="IsReplicaServerRow" runat="server">
<asp:Localize ID="locReplicaPath" runat="server" Text="Replica Path" />
<asp:TextBox ID="txtReplicaPath" runat="server" />
<asp:RequiredFieldValidator ID="ReplicaPathValidator" runat="server" ControlToValidate="txtReplicaPath" ErrorMessage="Enter the replica path" />
<asp:Localize ID="locCertThumbnail" runat="server" Text="Cert Thumbnail" />
<asp:TextBox ID="txtCertThumbnail" runat="server" />
<asp:RequiredFieldValidator ID="CertificateThumbnailValidator" runat="server" ControlToValidate="txtCertThumbnail" ErrorMessage="Enter the certificate thumbprint" />
</div>
<tr:SimpleButton ID="btnSetReplicaServer" runat="server" Text="Set Replica Server" OnClick="btnSetReplicaServer_Click" />
<div id="ReplicaPathErrorTr" runat="server">
<asp:Label ID="locErrorPathReplica" runat="server" Text="Error Path Replica" />
</div>
<div id="ReplicaErrorTr" runat="server">
<asp:Label ID="locErrorSetReplica" runat="server" Text="Error Set Replica" />
</div>
<asp:Localize ID="locVirtualNetwork" runat="server" Text="Virtual Network" />
<asp:Localize ID="locPortProfile" runat="server" Text="Port Profile" />
<tr:BootstrapDropDownList ID="ddlPortProfile" runat="server" DataTextField="Name" DataValueField="Id" />
