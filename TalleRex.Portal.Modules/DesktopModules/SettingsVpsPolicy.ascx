<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsVpsPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="sk" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:ValidationSummary ID="ValidationSummary" runat="server" />
<tr:CollapsiblePanel ID="secAdministratorPassword" runat="server" />
<asp:Panel ID="AdministratorPasswordPanel" runat="server" />
<asp:Label ID="lblPasswordPolicy" runat="server" Text="Password Policy" />
<tr:PasswordPolicyEditor ID="adminPasswordPolicy" runat="server" />
<asp:Localize ID="locProcessorSettings" runat="server" Text="Processor Settings" />
<asp:Localize ID="locCpuReserve" runat="server" Text="Cpu Reserve" />
<asp:TextBox ID="txtCpuReserve" runat="server" />
<asp:RequiredFieldValidator ID="CpuReserveValidator" runat="server" ControlToValidate="txtCpuReserve" ErrorMessage="Enter the CPU reserve" />
<asp:Localize ID="locCpuLimit" runat="server" Text="Cpu Limit" />
<asp:TextBox ID="txtCpuLimit" runat="server" />
<asp:RequiredFieldValidator ID="CpuLimitValidator" runat="server" ControlToValidate="txtCpuLimit" ErrorMessage="Enter the CPU limit" />
<asp:Localize ID="locCpuWeight" runat="server" Text="Cpu Weight" />
<asp:TextBox ID="txtCpuWeight" runat="server" />
<asp:RequiredFieldValidator ID="CpuWeightValidator" runat="server" ControlToValidate="txtCpuWeight" ErrorMessage="Enter the CPU weight" />
<asp:Localize ID="locTemplates" runat="server" Text="Templates" />
<asp:Localize ID="locOSTemplatesPath" runat="server" Text="OSTemplates Path" />
<asp:TextBox ID="txtOSTemplatesPath" runat="server" />
<asp:RequiredFieldValidator ID="TemplatesPathValidator" runat="server" ControlToValidate="txtOSTemplatesPath" ErrorMessage="Enter the OS templates path" />
<sk:SimpleButton ID="btnAddOsTemplate" runat="server" Text="Add" OnClick="btnAddOsTemplate_Click" CausesValidation="false" />
<asp:Repeater ID="repOsTemplates" runat="server"><ItemTemplate>
<asp:TextBox ID="txtTemplateName" runat="server" Text='<%# Eval("Name") %>' />
<asp:TextBox ID="txtTemplateFileName" runat="server" Text='<%# Eval("Path") %>' />
<asp:TextBox ID="txtProcessVolume" runat="server" Text='<%# Eval("ProcessVolume") %>' />
<asp:CheckBox ID="chkLegacyNetworkAdapter" Text="Legacy Network Adapter" runat="server" Checked='<%# Eval("LegacyNetworkAdapter") %>' />
<asp:CheckBox ID="chkCanSetComputerName" Text="Can Set Computer Name" runat="server" Checked='<%# Eval("ProvisionComputerName") %>' />
<asp:CheckBox ID="chkCanSetAdminPass" Text="Can Set Administrator Password" runat="server" Checked='<%# Eval("ProvisionAdministratorPassword") %>' />
<asp:CheckBox ID="chkCanSetNetwork" Text="Can Set Network" runat="server" Checked='<%# Eval("ProvisionNetworkAdapters") %>' />
<asp:TextBox ID="txtSysprep" runat="server" Text='<%# string.Join(";", (string[])Eval("SysprepFiles") ?? new string[0]) %>' />
<asp:Button ID="btnRemoveOsTemplate" runat="server" Text="Remove" CommandArgument='<%# Container.ItemIndex %>' OnCommand="btnRemoveOsTemplate_OnCommand" CausesValidation="false" />
</ItemTemplate></asp:Repeater>
<asp:Localize ID="locDvdLibrary" runat="server" Text="Dvd Library" />
<asp:Localize ID="locDvdIsoPath" runat="server" Text="Dvd Iso Path" />
<asp:TextBox ID="txtDvdLibraryPath" runat="server" />
<asp:RequiredFieldValidator ID="DvdLibraryPathValidator" runat="server" ControlToValidate="txtDvdLibraryPath" ErrorMessage="Enter the DVD library path" />
<sk:SimpleButton ID="btnAddDvd" runat="server" Text="Add" OnClick="btnAddDvd_Click" CausesValidation="false" />
<asp:Repeater ID="repDvdLibrary" runat="server"><ItemTemplate>
<asp:TextBox ID="txtDvdName" runat="server" Text='<%# Eval("Name") %>' />
<asp:TextBox ID="txtDvdDescription" runat="server" Text='<%# Eval("Description") %>' />
<asp:TextBox ID="txtDvdFileName" runat="server" Text='<%# Eval("Path") %>' />
<asp:Button ID="btnRemoveDvd" runat="server" Text="Remove" CommandArgument='<%# Container.ItemIndex %>' OnCommand="btnRemoveDvd_OnCommand" CausesValidation="false" />
</ItemTemplate></asp:Repeater>
<asp:Localize ID="locVhd" runat="server" Text="Vhd" />
<asp:Localize ID="locDiskType" runat="server" Text="Disk Type" />
<asp:RadioButtonList ID="radioVirtualDiskType" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="Dynamic" /><asp:ListItem Value="Fixed" /></asp:RadioButtonList>
<asp:Localize ID="locHostname" runat="server" Text="Hostname" />
<asp:Localize ID="locHostnamePattern" runat="server" Text="Hostname Pattern" />
<asp:TextBox ID="txtHostnamePattern" runat="server" />
<asp:RequiredFieldValidator ID="HostnamePatternValidator" runat="server" ControlToValidate="txtHostnamePattern" ErrorMessage="Enter the hostname pattern" />
<asp:Localize ID="locPatternText" runat="server" Text="Pattern Text" />
<asp:Localize ID="locStartAction" runat="server" Text="Start Action" />
<asp:Localize ID="locStartOptionsText" runat="server" Text="Start Options Text" />
<asp:RadioButtonList ID="radioStartAction" runat="server" AutoPostBack="true"><asp:ListItem Value="" Text="" /><asp:ListItem Value="Nothing" /><asp:ListItem Value="StartIfRunning" /><asp:ListItem Value="Start" /></asp:RadioButtonList>
<asp:Localize ID="locStartupDelayText" runat="server" Text="Startup Delay Text" />
<asp:Localize ID="locStartupDelay" runat="server" Text="Startup Delay" />
<asp:TextBox ID="txtStartupDelay" runat="server" />
<asp:Localize ID="locSeconds" runat="server" Text="Seconds" />
<asp:RequiredFieldValidator ID="StartupDelayValidator" runat="server" ControlToValidate="txtStartupDelay" ErrorMessage="Enter the startup delay" />
<asp:Localize ID="locStopAction" runat="server" Text="Stop Action" />
<asp:Localize ID="locStopActionText" runat="server" Text="Stop Action Text" />
<asp:RadioButtonList ID="radioStopAction" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="TurnOff" /><asp:ListItem Value="Save" /><asp:ListItem Value="ShutDown" /></asp:RadioButtonList>
