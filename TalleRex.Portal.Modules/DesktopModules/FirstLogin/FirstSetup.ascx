<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.FirstLogin.FirstSetup" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Wizard ID="WizardFirstSetup" runat="server" DisplaySideBar="false" OnFinishButtonClick="WizardFirstSetup_OnFinishButtonClick" OnActiveStepChanged="WizardFirstSetup_OnActiveStepChanged">
  <HeaderTemplate>
    <ul class="wizard-steps">
      <asp:Repeater ID="SideBarList" runat="server">
        <ItemTemplate><li class="<%# GetClassForWizardStep(Container.DataItem) %>"><%# Eval("Title") %></li></ItemTemplate>
      </asp:Repeater>
    </ul>
  </HeaderTemplate>
  <StartNavigationTemplate>
    <asp:Button ID="StepNextButton" runat="server" CommandName="MoveNext" Text="Next" />
  </StartNavigationTemplate>
  <WizardSteps>
    <asp:WizardStep ID="firstUserSetupStep" runat="server" Title="Administrator">
      <asp:Label ID="lblUserName" runat="server" Text="User Name" AssociatedControlID="txtUsername" />
      <asp:TextBox ID="txtUsername" runat="server" CssClass="form-control" />
      <asp:RequiredFieldValidator ID="valRequireUsername" runat="server" ControlToValidate="txtUsername" ValidationGroup="NewLoginAndPassword" ErrorMessage="Enter the username" />
      <tr:PasswordControlTable ID="userPassword" runat="server" />
      <asp:Button ID="btnChangeLoginAndPassword" runat="server" Text="Save" CssClass="btn btn-primary" ValidationGroup="NewLoginAndPassword" OnClick="btnChangeLoginAndPassword_Click" />
    </asp:WizardStep>
    <asp:WizardStep ID="ProxySettings" runat="server" Title="Proxy" />
    <asp:WizardStep ID="licensingStep" runat="server" Title="Licensing" />
    <asp:WizardStep ID="enableEncryptionStep" runat="server" Title="Encryption" />
    <asp:WizardStep ID="accountDetailsStep" runat="server" Title="Account details" />
    <asp:WizardStep ID="updateStep" runat="server" Title="Update" StepType="Finish" />
  </WizardSteps>
</asp:Wizard>
