<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.VmTemplatesEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:ValidationSummary ID="summary" runat="server" />
<asp:Label ID="lblName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredIp" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Label ID="lblHostingAddon" runat="server" Text="Hosting Addon" />
<tr:BootstrapDropDownList ID="ddlHostingAddon" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredHostingAddon" runat="server" ControlToValidate="ddlHostingAddon" ErrorMessage="Select the hosting add-on" />
<asp:Label ID="locService" runat="server" Text="Service" />
<tr:BootstrapDropDownList ID="ddlService" OnSelectedIndexChanged="ddlService_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:RequiredFieldValidator ID="valRquiredService" runat="server" ControlToValidate="ddlService" ErrorMessage="Select the service" />
<div id="rowFileTemplate" runat="server">
<asp:Localize ID="locFileTemplate" runat="server" Text="File Template" />
<tr:BootstrapDropDownList ID="ddlFileTemplate" runat="server" DataTextField="Name" DataValueField="Path" />
<asp:RequiredFieldValidator ID="OperatingSystemValidator" runat="server" ControlToValidate="ddlFileTemplate" ErrorMessage="Select the operating system" />
</div>
<div id="rowScvmmTemplate" runat="server">
<asp:Localize ID="locScvmmTemplate" runat="server" Text="Scvmm Template" />
<tr:BootstrapDropDownList ID="ddlScvmmTemplate" runat="server" DataTextField="Name" DataValueField="Id" />
<asp:RequiredFieldValidator ID="valRequiredScvmmTemplate" runat="server" ControlToValidate="ddlScvmmTemplate" ErrorMessage="Select the SCVMM template" />
</div>
<asp:Localize ID="locGeneration" runat="server" Text="Generation" />
<tr:BootstrapDropDownList ID="ddlGeneration" OnSelectedIndexChanged="ddlGeneration_OnSelectedIndexChanged" AutoPostBack="true" runat="server"><asp:ListItem Value="1" Text="Generation 1" /><asp:ListItem Value="2" Text="Generation 2" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequiredGenearation" runat="server" ControlToValidate="ddlGeneration" ErrorMessage="Select the generation" />
<asp:Label ID="lblCpu" runat="server" Text="Cpu" />
<asp:TextBox ID="txtCores" runat="server" />
<asp:Localize ID="locCores" runat="server" Text="Cores" />
<asp:RequiredFieldValidator ID="valRequiredCores" runat="server" ControlToValidate="txtCores" ErrorMessage="Enter the number of cores" />
<asp:Label ID="lblRam" runat="server" Text="Ram" />
<asp:TextBox ID="txtRam" runat="server" />
<asp:Localize ID="locMB" runat="server" Text="MB" />
<asp:RequiredFieldValidator ID="RequireRamValidator" runat="server" ControlToValidate="txtRam" ErrorMessage="Enter the RAM size" />
<asp:Label ID="lblHdd" runat="server" Text="Hdd" />
<asp:TextBox ID="txtHdd" runat="server" />
<asp:Localize ID="locGB" runat="server" Text="GB" />
<asp:RequiredFieldValidator ID="RequireHddValidator" runat="server" ControlToValidate="txtHdd" ErrorMessage="Enter the HDD size" />
<asp:RangeValidator ID="rangeHddValidator" runat="server" ControlToValidate="txtHdd" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="HDD size must be a whole number of 0 or more" />
<asp:Localize ID="locHddIopsMin" runat="server" Text="Hdd Iops Min" />
<asp:TextBox ID="txtHddIopsMin" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredHddIopsMin" runat="server" ControlToValidate="txtHddIopsMin" ErrorMessage="Enter the minimum HDD IOPS" />
<tr:SimpleCheckBox ID="chkAllowUserControlHddIopsMin" runat="server" />
<div id="lblAllowUserControlHddIopsMin" runat="server"></div>
<asp:Localize ID="locHddIopsMax" runat="server" Text="Hdd Iops Max" />
<asp:TextBox ID="txtHddIopsMax" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredHddIopsMax" runat="server" ControlToValidate="txtHddIopsMax" ErrorMessage="Enter the maximum HDD IOPS" />
<tr:SimpleCheckBox ID="chkAllowUserControlHddIopsMax" runat="server" />
<div id="lblAllowUserControlHddIopsMax" runat="server"></div>
<asp:Localize ID="locDynamicMemory" runat="server" Text="Dynamic Memory" />
<tr:SimpleCheckBox ID="chkDynamicMemory" OnCheckedChanged="chkDynamicMemory_OnCheckedChanged" AutoPostBack="true" runat="server" />
<tr:SimpleCheckBox ID="chkAllowUserControlDynamicMemory" runat="server" />
<div id="lblAllowUserControlDynamicMemory" runat="server"></div>
<div id="divDynamicMemoryMin" runat="server">
<asp:Localize ID="locDynamicMemoryMin" runat="server" Text="Dynamic Memory Min" />
<asp:TextBox ID="txtDynamicMemoryMin" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDynamicMemoryMin" runat="server" ControlToValidate="txtDynamicMemoryMin" ErrorMessage="Enter the minimum dynamic memory" />
<tr:SimpleCheckBox ID="chkAllowUserControlDynamicMemoryMin" runat="server" />
<div id="lblAllowUserControlDynamicMemoryMin" runat="server"></div>
</div>
<div id="divDynamicMemoryMax" runat="server">
<asp:Localize ID="locDynamicMemoryMax" runat="server" Text="Dynamic Memory Max" />
<asp:TextBox ID="txtDynamicMemoryMax" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDynamicMemoryMax" runat="server" ControlToValidate="txtDynamicMemoryMax" ErrorMessage="Enter the maximum dynamic memory" />
<tr:SimpleCheckBox ID="chkAllowUserControlDynamicMemoryMax" runat="server" />
<div id="lblAllowUserControlDynamicMemoryMax" runat="server"></div>
</div>
<div id="divDynamicMemoryBuffer" runat="server">
<asp:Localize ID="locDynamicMemoryBuffer" runat="server" Text="Dynamic Memory Buffer" />
<asp:TextBox ID="txtDynamicMemoryBuffer" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDynamicMemoryBuffer" runat="server" ControlToValidate="txtDynamicMemoryBuffer" ErrorMessage="Enter the dynamic memory buffer" />
<tr:SimpleCheckBox ID="chkAllowUserControlDynamicMemoryBuffer" runat="server" />
<div id="lblAllowUserControlDynamicMemoryBuffer" runat="server"></div>
</div>
<div id="divDynamicMemoryWeight" runat="server">
<asp:Localize ID="locDynamicMemoryWeight" runat="server" Text="Dynamic Memory Weight" />
<asp:TextBox ID="txtDynamicMemoryWeight" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDynamicMemoryWeight" runat="server" ControlToValidate="txtDynamicMemoryWeight" ErrorMessage="Enter the dynamic memory weight" />
<tr:SimpleCheckBox ID="chkAllowUserControlDynamicMemoryWeight" runat="server" />
<div id="lblAllowUserControlDynamicMemoryWeight" runat="server"></div>
</div>
<asp:Localize ID="locSnapshots" runat="server" Text="Snapshots" />
<asp:TextBox ID="txtSnapshots" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredSnapshots" runat="server" ControlToValidate="txtSnapshots" ErrorMessage="Enter the number of snapshots" />
<tr:SimpleCheckBox ID="chkAllowUserControlSnapshots" runat="server" />
<div id="lblAllowUserControlSnapshots" runat="server"></div>
<asp:Localize ID="locDvdInstalled" runat="server" Text="Dvd Installed" />
<tr:SimpleCheckBox ID="chkDvdInstalled" runat="server" />
<tr:SimpleCheckBox ID="chkAllowUserControlDvdInstalled" runat="server" />
<div id="lblAllowUserControlDvdInstalled" runat="server"></div>
<asp:Localize ID="locBootFromDvd" runat="server" Text="Boot From Dvd" />
<tr:SimpleCheckBox ID="chkBootFromDvd" runat="server" />
<tr:SimpleCheckBox ID="chkAllowUserControlBootFromDvd" runat="server" />
<div id="lblAllowUserControlBootFromDvd" runat="server"></div>
<asp:Localize ID="locNumLock" runat="server" Text="Num Lock" />
<tr:SimpleCheckBox ID="chkNumLock" runat="server" />
<tr:SimpleCheckBox ID="chkAllowUserControlNumLock" runat="server" />
<div id="lblAllowUserControlNumLock" runat="server"></div>
<div id="rowcDisableSecureBoot" runat="server">
<asp:Localize ID="locDisableSecureBoot" runat="server" Text="Disable Secure Boot" />
<tr:SimpleCheckBox ID="chkDisableSecureBoot" runat="server" />
<tr:SimpleCheckBox ID="chkAllowUserControlDisableSecureBoot" runat="server" />
<div id="lblAllowUserControlDisableSecureBoot" runat="server"></div>
</div>
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
