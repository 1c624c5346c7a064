<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.Domains_Transfer" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secShopper" runat="server" />
<asp:Panel ID="pnlShopper" runat="server">
<tr:PasswordControlTable ID="password" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblDomain" runat="server" Text="Domain" />
<asp:TextBox ID="txtDomain" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDomain" runat="server" ControlToValidate="txtDomain" ErrorMessage="Enter the domain" />
<asp:Label ID="lblAutoRenew" runat="server" Text="Auto Renew" />
<asp:CheckBox ID="chkAutoRenew" Text="Auto Renew" runat="server" />
<asp:Label ID="lblPrivate" runat="server" Text="Private" />
<asp:CheckBox ID="chkPrivate" Text="Private" runat="server" />
<asp:Label ID="lblPeriod" runat="server" Text="Period" />
<asp:DropDownList ID="ddlPeriod" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredPeriod" runat="server" ControlToValidate="ddlPeriod" ErrorMessage="Select the period" />
<asp:Label ID="lblAuthCode" runat="server" Text="Auth Code" />
<asp:TextBox ID="txtAuthCode" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAuthCode" runat="server" ControlToValidate="txtAuthCode" ErrorMessage="Enter the authorization code" />
<table><tr><td id="cellAvailability" runat="server"></td></tr></table>
<tr:SimpleButton ID="btnCheck" OnClick="btnCheck_OnClick" runat="server" Text="Check" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="btnCancel_Click" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
