<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Lync.EditSkypeWorkflow" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.Lync.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Edit Skype Workflow" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="EditUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:CollapsiblePanel ID="secGeneralPanel" runat="server" />
<asp:Panel ID="GeneralPanel" runat="server" />
<asp:Localize ID="locName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Localize ID="locPrimaryUri" runat="server" Text="Primary Uri" />
<asp:TextBox ID="txtPrimaryUri" runat="server" />
<asp:RequiredFieldValidator ID="valRequirePrimaryUri" runat="server" ControlToValidate="txtPrimaryUri" ErrorMessage="Enter the primary URI" />
<asp:Localize ID="locLineUri" runat="server" Text="Line Uri" />
<asp:TextBox ID="txtLineUri" runat="server" />
<asp:Localize ID="locDisplayNumber" runat="server" Text="Display Number" />
<asp:TextBox ID="txtDisplayNumber" runat="server" />
<asp:Localize ID="locActive" runat="server" Text="Active" />
<tr:SimpleCheckBox ID="chkActive" runat="server" />
<asp:Localize ID="locActiveTxt" runat="server" Text="Active Txt" />
<asp:Localize ID="locEnabledForFederation" runat="server" Text="Enabled For Federation" />
<tr:SimpleCheckBox ID="chkEnabledForFederation" runat="server" />
<asp:Localize ID="locAnonymous" runat="server" Text="Anonymous" />
<tr:SimpleCheckBox ID="chkAnonymous" runat="server" />
<asp:Localize ID="locAnonymousText" runat="server" Text="Anonymous Text" />
<asp:Localize ID="locDescription" runat="server" Text="Description" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:Localize ID="locManaged" runat="server" Text="Managed" />
<asp:RadioButton ID="chkUnManaged" Text="Unmanaged" runat="server" GroupName="Managed" Checked="true" />
<asp:RadioButton ID="chkManaged" Text="Managed" runat="server" OnCheckedChanged="chkManaged_CheckedChanged" AutoPostBack="true" GroupName="Managed" />
<div id="divAgents" runat="server">
<tr:LyncUserSelector ID="LyncUserSelector" OnSelected="LyncUserSelector_Selected" runat="server" />
<tr:SimpleButton ID="btnAddMember" runat="server" Text="Add Member" OnClick="btnAddMember_Click" />
<tr:SimpleButton ID="btnDeleteMember" runat="server" Text="Delete Member" OnClick="btnDeleteMember_Click" />
<asp:GridView ID="gvMembers" runat="server" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="DisplayName" HeaderText="Display Name" />
    <asp:BoundField DataField="SipAddress" HeaderText="SIP Address" />
  </Columns>
</asp:GridView>
</div>
<tr:CollapsiblePanel ID="secLanguagePanel" runat="server" />
<asp:Panel ID="LanguagePanel" runat="server" />
<asp:Localize ID="locLanguage" runat="server" Text="Language" />
<tr:BootstrapDropDownList ID="ddlLanguage" runat="server" />
<asp:Localize ID="locLanguageTxt" runat="server" Text="Language Txt" />
<tr:CollapsiblePanel ID="secWelcomeMessagePanel" runat="server" />
<asp:Panel ID="WelcomeMessagePanel" runat="server" />
<asp:Localize ID="locWelcomeMessage" runat="server" Text="Welcome Message" />
<tr:SkypeRgsPrompt ID="WelcomeMessagePrompt" runat="server" />
<tr:CollapsiblePanel ID="secSpecifyBHPanel" runat="server" />
<asp:Panel ID="SpecifyBHPanel" runat="server" />
<asp:Localize ID="locTimeZone" runat="server" Text="Time Zone" />
<tr:BootstrapDropDownList ID="ddlTimeZone" runat="server" />
<asp:Localize ID="locConfigureBHSCH" runat="server" Text="Configure BHSCH" />
<tr:SimpleCheckBox ID="chkSun" runat="server" />
<tr:SimpleCheckBox ID="chkMon" runat="server" />
<tr:SimpleCheckBox ID="chkTue" runat="server" />
<tr:SimpleCheckBox ID="chkWed" runat="server" />
<tr:SimpleCheckBox ID="chkThu" runat="server" />
<tr:SimpleCheckBox ID="chkFri" runat="server" />
<tr:SimpleCheckBox ID="chkSat" runat="server" />
<asp:TextBox ID="txtSunOpen1" runat="server" />
<asp:TextBox ID="txtMonOpen1" runat="server" />
<asp:TextBox ID="txtTueOpen1" runat="server" />
<asp:TextBox ID="txtWedOpen1" runat="server" />
<asp:TextBox ID="txtThuOpen1" runat="server" />
<asp:TextBox ID="txtFriOpen1" runat="server" />
<asp:TextBox ID="txtSatOpen1" runat="server" />
<asp:TextBox ID="txtSunClose1" runat="server" />
<asp:TextBox ID="txtMonClose1" runat="server" />
<asp:TextBox ID="txtTueClose1" runat="server" />
<asp:TextBox ID="txtWedClose1" runat="server" />
<asp:TextBox ID="txtThuClose1" runat="server" />
<asp:TextBox ID="txtFriClose1" runat="server" />
<asp:TextBox ID="txtSatClose1" runat="server" />
<asp:TextBox ID="txtSunOpen2" runat="server" />
<asp:TextBox ID="txtMonOpen2" runat="server" />
<asp:TextBox ID="txtTueOpen2" runat="server" />
<asp:TextBox ID="txtWedOpen2" runat="server" />
<asp:TextBox ID="txtThuOpen2" runat="server" />
<asp:TextBox ID="txtFriOpen2" runat="server" />
<asp:TextBox ID="txtSatOpen2" runat="server" />
<asp:TextBox ID="txtSunClose2" runat="server" />
<asp:TextBox ID="txtMonClose2" runat="server" />
<asp:TextBox ID="txtTueClose2" runat="server" />
<asp:TextBox ID="txtWedClose2" runat="server" />
<asp:TextBox ID="txtThuClose2" runat="server" />
<asp:TextBox ID="txtFriClose2" runat="server" />
<asp:TextBox ID="txtSatClose2" runat="server" />
<asp:Localize ID="locConfigureBHSCHTxt" runat="server" Text="Configure BHSCHTxt" />
<asp:Localize ID="locNonBusinessHoursPrompt" runat="server" Text="Non Business Hours Prompt" />
<tr:SkypeRgsPrompt ID="NonBusinessHoursPrompt" runat="server" />
<asp:Localize ID="locNonBusinessHoursAction" runat="server" Text="Non Business Hours Action" />
<tr:BootstrapDropDownList ID="ddlNonBusinessHoursAction" runat="server" />
<asp:Literal ID="locNonBusinessHoursActionTxt" runat="server" Text="Non Business Hours Action Txt" />
<div id="rowTimeoutActionUri" runat="server"></div>
<asp:Localize ID="locNonBusinessHoursActionUri" runat="server" Text="Non Business Hours Action Uri" />
<asp:TextBox ID="txtNonBusinessHoursActionUri" runat="server" />
<tr:CollapsiblePanel ID="secSpecifyHolidaysPanel" runat="server" />
<asp:Panel ID="SpecifyHolidaysPanel" runat="server" />
<asp:Localize ID="locHolidaySet" runat="server" Text="Holiday Set" />
<asp:CheckBoxList ID="chkHolidaySet" runat="server" DataTextField="Name" DataValueField="IdentityName" />
<asp:Localize ID="locNoHolidaySets" runat="server" Text="No Holiday Sets" />
<asp:Localize ID="locHolidaysPrompt" runat="server" Text="Holidays Prompt" />
<tr:SkypeRgsPrompt ID="HolidaysPrompt" runat="server" />
<asp:Localize ID="locHolidaysAction" runat="server" Text="Holidays Action" />
<tr:BootstrapDropDownList ID="ddlHolidaysAction" runat="server" />
<asp:Literal ID="locHolidaysActionTxt" runat="server" Text="Holidays Action Txt" />
<div id="rowHolidaysTimeoutActionUri" runat="server"></div>
<asp:Localize ID="locHolidaysTimeoutActionUri" runat="server" Text="Holidays Timeout Action Uri" />
<asp:TextBox ID="txtHolidaysTimeoutActionUri" runat="server" />
<tr:CollapsiblePanel ID="secCustomMusicOnHoldFilePanel" runat="server" />
<asp:Panel ID="CustomMusicOnHoldFilePanel" runat="server" />
<asp:RadioButton ID="chkMusicOnHoldDefauld" Text="Default Music On Hold" runat="server" GroupName="MusicOnHold" Checked="true" />
<asp:RadioButton ID="chkMusicOnHoldFile" Text="Music On Hold File" runat="server" GroupName="MusicOnHold" />
<tr:SkypeRgsAudioFile ID="MusicOnHoldFile" runat="server" />
<tr:CollapsiblePanel ID="secActionPanel" runat="server" />
<asp:Panel ID="ActionPanel" runat="server" />
<asp:RadioButtonList ID="DefaultActionType" runat="server" OnSelectedIndexChanged="DefaultActionType_SelectedIndexChanged" AutoPostBack="true" />
<tr:BootstrapDropDownList ID="ddlDefaultActionQueue" runat="server" />
<tr:SkypeRgsQuestion ID="DefaultActionQuestion" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="ButtonSave_Click" OnSaveExitClick="ButtonSaveExit_Click" runat="server" />
