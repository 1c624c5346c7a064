<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.VdcCreateServerByTemplate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.VPS2016.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:ValidationSummary ID="validatorsSummary" runat="server" />
<asp:Wizard ID="wizard" runat="server" DisplaySideBar="false" OnNextButtonClick="wizard_NextButtonClick" OnFinishButtonClick="wizard_FinishButtonClick" OnActiveStepChanged="wizard_ActiveStepChanged" OnSideBarButtonClick="wizard_SideBarButtonClick">
<WizardSteps>
<asp:WizardStep ID="stepName" runat="server" Title="Name">
<asp:Localize ID="locNameStepTitle" runat="server" Text="Name" />
<div id="rowServer" runat="server">
<asp:Localize ID="locServer" runat="server" Text="Server" />
<tr:BootstrapDropDownList ID="ddlServer" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredServer" runat="server" ControlToValidate="ddlServer" ErrorMessage="Select the server" />
</div>
<asp:Localize ID="locHostname" runat="server" Text="Hostname" />
<asp:TextBox ID="txtHostname" runat="server" />
<tr:BootstrapDropDownList ID="listDomains" runat="server" DataTextField="DomainName" DataValueField="DomainName" />
<asp:RequiredFieldValidator ID="HostnameValidator" runat="server" ControlToValidate="txtHostname" ErrorMessage="Enter the hostname" />
<asp:RegularExpressionValidator ID="valCorrectHostname" runat="server" ControlToValidate="txtHostname" ValidationExpression="[a-zA-Z0-9]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?" ErrorMessage="Enter a valid hostname" />
<asp:RequiredFieldValidator ID="DomainValidator" runat="server" ControlToValidate="listDomains" ErrorMessage="Select a domain" />
<asp:Localize ID="locTemplate" runat="server" Text="Template" />
<tr:BootstrapDropDownList ID="ddlTemplate" runat="server" DataTextField="Name" DataValueField="Id" />
<asp:RequiredFieldValidator ID="valRequiredTemplate" runat="server" ControlToValidate="ddlTemplate" ErrorMessage="Select the template" />
<tr:PasswordControlBlock ID="password" runat="server" />
<tr:SimpleCheckBox ID="chkSendSummary" runat="server" AutoPostBack="true" />
<asp:TextBox ID="txtSummaryEmail" runat="server" />
<asp:RequiredFieldValidator ID="SummaryEmailValidator" runat="server" ControlToValidate="txtSummaryEmail" ErrorMessage="Enter the e-mail address for the summary" />
</asp:WizardStep>
<asp:WizardStep ID="stepConfig" runat="server" Title="Configuration">
<asp:Localize ID="locConfigStepTitle" runat="server" Text="Configuration" />
<tr:Generation ID="GenerationSetting" runat="server" Mode="Edit" />
<div id="HeaderResourcesPanel" runat="server"></div>
<asp:Localize ID="secResources" runat="server" />
<asp:Panel ID="ResourcesPanel" runat="server" />
<asp:Label ID="lblCpu" runat="server" Text="Cpu" />
<asp:TextBox ID="txtCpu" runat="server" />
<asp:Localize ID="locCores" runat="server" Text="Cores" />
<asp:Label ID="lblRam" runat="server" Text="Ram" />
<asp:TextBox ID="txtRam" runat="server" />
<asp:Localize ID="locMB" runat="server" Text="MB" />
<asp:RequiredFieldValidator ID="RequireRamValidator" runat="server" ControlToValidate="txtRam" ErrorMessage="Enter the RAM size" />
<asp:Label ID="lblHdd" runat="server" Text="Hdd" />
<asp:TextBox ID="txtHdd" runat="server" />
<asp:Localize ID="locGB" runat="server" Text="GB" />
<asp:RequiredFieldValidator ID="RequireHddValidator" runat="server" ControlToValidate="txtHdd" ErrorMessage="Enter the HDD size" />
<asp:RangeValidator ID="rangeHddValidator" runat="server" ControlToValidate="txtHdd" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="HDD size must be a whole number of 0 or more" />
<div id="HeaderQOSPanel" runat="server"></div>
<asp:Localize ID="secQOS" runat="server" />
<asp:Panel ID="QOSPanel" runat="server" />
<asp:Localize ID="locIOPSSubTitle" runat="server" Text="HDD IOPS" />
<asp:Label ID="lbltxtHddIOPSmin" runat="server" Text="txt Hdd IOPSmin" />
<asp:TextBox ID="txtHddIOPSmin" runat="server" />
<asp:Localize ID="locIOPSmin" runat="server" Text="IOPSmin" />
<asp:RequiredFieldValidator ID="RequireHddIOPSminValidator" runat="server" ControlToValidate="txtHddIOPSmin" ErrorMessage="Enter the minimum HDD IOPS" />
<asp:Label ID="lbltxtHddIOPSmax" runat="server" Text="txt Hdd IOPSmax" />
<asp:TextBox ID="txtHddIOPSmax" runat="server" />
<asp:Localize ID="locIOPSmax" runat="server" Text="IOPSmax" />
<asp:RequiredFieldValidator ID="RequireHddIOPSmaxValidator" runat="server" ControlToValidate="txtHddIOPSmax" ErrorMessage="Enter the maximum HDD IOPS" />
<tr:DynamicMemoryControl ID="DynamicMemorySetting" runat="server" Mode="Edit" />
<div id="HeaderSnapshotsPanel" runat="server"></div>
<asp:Localize ID="secSnapshots" runat="server" />
<asp:Panel ID="SnapshotsPanel" runat="server" />
<asp:Localize ID="locSnapshots" runat="server" Text="Snapshots" />
<asp:TextBox ID="txtSnapshots" runat="server" />
<asp:RequiredFieldValidator ID="SnapshotsValidator" runat="server" ControlToValidate="txtSnapshots" ErrorMessage="Enter the number of snapshots" />
<div id="HeaderDvdPanel" runat="server"></div>
<asp:Localize ID="secDvd" runat="server" />
<asp:Panel ID="DvdPanel" runat="server" />
<tr:SimpleCheckBox ID="chkDvdInstalled" runat="server" />
<div id="HeaderBiosPanel" runat="server"></div>
<asp:Localize ID="secBios" runat="server" />
<asp:Panel ID="BiosPanel" runat="server" />
<tr:SimpleCheckBox ID="chkBootFromCd" runat="server" />
<tr:SimpleCheckBox ID="chkNumLock" runat="server" />
<tr:SimpleCheckBox ID="chkSecureBootDisabled" runat="server" />
<div id="rowAvailabilitySets" runat="server">
<asp:Localize ID="locAvailabilitySets" runat="server" Text="Availability Sets" />
<tr:AvailabilitySets ID="availabilitySets" runat="server" />
</div>
</asp:WizardStep>
<asp:WizardStep ID="stepExternalNetwork" runat="server" Title="External Network">
<asp:Localize ID="locExternalNetwork" runat="server" Text="External Network" />
<div id="EmptyExternalAddressesMessage" runat="server">
<asp:Localize ID="locNotEnoughExternalAddresses" runat="server" Text="Not Enough External Addresses" />
</div>
<div id="tableExternalNetwork" runat="server">
<asp:RadioButton ID="radioExternalRandom" Text="Random External Addresses" runat="server" GroupName="ExternalAddresses" Checked="true" AutoPostBack="true" />
<div id="ExternalAddressesNumberRow" runat="server">
<asp:Localize ID="locExternalAddresses" runat="server" Text="External Addresses" />
<asp:TextBox ID="txtExternalAddressesNumber" runat="server" />
<asp:RequiredFieldValidator ID="ExternalAddressesValidator" runat="server" ControlToValidate="txtExternalAddressesNumber" ErrorMessage="Enter the number of external addresses" />
<asp:Literal ID="litMaxExternalAddresses" runat="server" Text="Max External Addresses" />
</div>
<asp:RadioButton ID="radioExternalSelected" Text="Selected External Addresses" runat="server" GroupName="ExternalAddresses" AutoPostBack="true" />
<div id="ExternalAddressesListRow" runat="server">
<tr:IPAddressesDropDownList ID="ipAddressesSelector" runat="server" />
</div>
</div>
</asp:WizardStep>
<asp:WizardStep ID="stepPrivateNetwork" runat="server" Title="Private Network">
<asp:Localize ID="locPrivateNetwork" runat="server" Text="Private Network" />
<div id="tablePrivateNetwork" runat="server">
<asp:RadioButton ID="radioPrivateRandom" Text="Random Private Addresses" runat="server" GroupName="PrivateAddresses" Checked="true" AutoPostBack="true" />
<div id="PrivateAddressesNumberRow" runat="server">
<asp:Localize ID="locPrivateAddresses" runat="server" Text="Private Addresses" />
<asp:TextBox ID="txtPrivateAddressesNumber" runat="server" />
<asp:RequiredFieldValidator ID="PrivateAddressesValidator" runat="server" ControlToValidate="txtPrivateAddressesNumber" ErrorMessage="Enter the number of private addresses" />
<asp:Literal ID="litMaxPrivateAddresses" runat="server" Text="Max Private Addresses" />
</div>
<asp:RadioButton ID="radioPrivateSelected" Text="Selected Private Addresses" runat="server" GroupName="PrivateAddresses" AutoPostBack="true" />
<div id="PrivateAddressesListRow" runat="server">
<asp:TextBox ID="txtPrivateAddressesList" runat="server" TextMode="MultiLine" />
<asp:Localize ID="locOnePerLine" runat="server" Text="One Per Line" />
</div>
<asp:Localize ID="locPrivateNetworkFormat" runat="server" Text="Private Network Format" />
<asp:Literal ID="litPrivateNetworkFormat" runat="server" Text="Private Network Format" />
<asp:Localize ID="locPrivateSubnetMask" runat="server" Text="Private Subnet Mask" />
<asp:Literal ID="litPrivateSubnetMask" runat="server" Text="Private Subnet Mask" />
</div>
</asp:WizardStep>
<asp:WizardStep ID="stepSummary" runat="server" Title="Summary" StepType="Finish">
<asp:Localize ID="locSummary" runat="server" Text="Summary" />
<asp:Localize ID="locNameStepTitle2" runat="server" Text="Name" />
<asp:Localize ID="Localize1" runat="server" />
<asp:Literal ID="litHostname" runat="server" Text="Hostname" />
<asp:Localize ID="Localize2" runat="server" />
<asp:Literal ID="litOperatingSystem" runat="server" Text="Operating System" />
<div id="SummSummaryEmailRow" runat="server">
<asp:Localize ID="locSendSummary" runat="server" Text="Send Summary" />
<asp:Literal ID="litSummaryEmail" runat="server" Text="Summary Email" />
</div>
<asp:Localize ID="locConfig2" runat="server" Text="Config2" />
<tr:Generation ID="GenerationSettingsSummary" runat="server" Mode="Summary" />
<asp:Localize ID="locCpu" runat="server" Text="Cpu" />
<asp:Literal ID="litCpu" runat="server" Text="Cpu" />
<asp:Localize ID="locRam" runat="server" Text="Ram" />
<asp:Literal ID="litRam" runat="server" Text="Ram" />
<asp:Localize ID="locHdd" runat="server" Text="Hdd" />
<asp:Literal ID="litHdd" runat="server" Text="Hdd" />
<asp:Localize ID="locHddIOPSmin" runat="server" Text="Hdd IOPSmin" />
<asp:Literal ID="litHddIOPSmin" runat="server" Text="Hdd IOPSmin" />
<asp:Localize ID="locHddIOPSmax" runat="server" Text="Hdd IOPSmax" />
<asp:Literal ID="litHddIOPSmax" runat="server" Text="Hdd IOPSmax" />
<asp:Localize ID="locSnapshots2" runat="server" Text="Snapshots2" />
<asp:Literal ID="litSnapshots" runat="server" Text="Snapshots" />
<asp:Localize ID="locDvdInstalled" runat="server" Text="Dvd Installed" />
<tr:CheckBoxOption ID="optionDvdInstalled" runat="server" />
<asp:Localize ID="locBootFromCd" runat="server" Text="Boot From Cd" />
<tr:CheckBoxOption ID="optionBootFromCd" runat="server" />
<div id="SummDisableSecureBootRow" runat="server">
<asp:Localize ID="locDisableSecureBoot" runat="server" Text="Disable Secure Boot" />
<tr:CheckBoxOption ID="optionDisableSecureBoot" runat="server" />
</div>
<tr:CheckBoxOptionVPS2012 ID="optionNumLock" runat="server" />
<asp:Localize ID="locDynamicMemory" runat="server" Text="Dynamic Memory" />
<tr:DynamicMemoryControl ID="DynamicMemoryControlSummary" runat="server" Mode="Summary" />
<div id="rowSummaryExternalNetwork" runat="server">
<asp:Localize ID="locExternalNetwork2" runat="server" Text="External Network2" />
<asp:Localize ID="locExternalNetworkEnabled" runat="server" Text="External Network Enabled" />
<tr:CheckBoxOption ID="optionExternalNetwork" runat="server" />
<div id="SummExternalAddressesNumberRow" runat="server">
<asp:Localize ID="locExternalAddressesNumber" runat="server" Text="External Addresses Number" />
<asp:Literal ID="litExternalAddressesNumber" runat="server" Text="External Addresses Number" />
</div>
<div id="SummExternalAddressesListRow" runat="server">
<asp:Localize ID="locExternalAddressesList" runat="server" Text="External Addresses List" />
<asp:Literal ID="litExternalAddresses" runat="server" Text="External Addresses" />
</div>
</div>
<div id="rowSummaryPrivateNetwork" runat="server">
<asp:Localize ID="locPrivateNetwork2" runat="server" Text="Private Network2" />
<asp:Localize ID="locPrivateNetworkEnabled" runat="server" Text="Private Network Enabled" />
<tr:CheckBoxOption ID="optionPrivateNetwork" runat="server" />
<div id="SummPrivateAddressesNumberRow" runat="server">
<asp:Localize ID="locPrivateAddressesNumber" runat="server" Text="Private Addresses Number" />
<asp:Literal ID="litPrivateAddressesNumber" runat="server" Text="Private Addresses Number" />
</div>
<div id="SummPrivateAddressesListRow" runat="server">
<asp:Localize ID="locPrivateAddressesList" runat="server" Text="Private Addresses List" />
<asp:Literal ID="litPrivateAddressesList" runat="server" Text="Private Addresses List" />
</div>
</div>
</asp:WizardStep>
</WizardSteps>
</asp:Wizard>
