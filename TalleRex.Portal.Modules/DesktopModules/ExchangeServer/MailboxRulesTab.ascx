<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeMailboxRulesTab" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeMailboxRuleControl" Src="~/DesktopModules/ExchangeServer/UserControls/ExchangeMailboxRuleControl.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:MailboxTitle ID="MailboxTitle" runat="server" />
<tr:MailboxTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblAddRule" runat="server" Text="Add Rule" />
<div id="pnlAdd" runat="server"></div>
<asp:Localize ID="locAccount" runat="server" Text="Account" />
<tr:BootstrapDropDownList ID="ddlRules" runat="server" DataTextField="MailboxRuleName" DataValueField="MailboxRuleID" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<tr:CollapsiblePanel ID="secExistinRules" runat="server" />
<asp:Panel ID="ExistingRules" runat="server" />
<asp:Panel ID="divGrid" runat="server">
<asp:GridView ID="gvRules" runat="server" DataKeyNames="Identity" OnRowCommand="gvRules_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Rule"><ItemTemplate><asp:LinkButton ID="lnkEditRule" runat="server" CommandName="EditRule" CommandArgument='<%# Eval("Identity") %>' Text='<%# Eval("MailboxRuleName") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
<tr:SimpleButton ID="btnMoveUp" runat="server" Text="Move Up" OnClick="btnMoveUp_Click" />
<tr:SimpleButton ID="btnMoveDown" runat="server" Text="Move Down" OnClick="btnMoveDown_Click" />
<tr:SimpleButton ID="btnEnable" runat="server" Text="Enable" OnClick="btnEnable_Click" />
<tr:SimpleButton ID="btnDisable" runat="server" Text="Disable" OnClick="btnDisable_Click" />
</asp:Panel>
<uc:ExchangeMailboxRuleControl ID="ctrlRule" OnMessage="ctrlRule_Message" OnResponseRedirect="ctrlRule_ResponseRedirect" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" runat="server" />
