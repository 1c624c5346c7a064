<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeCreateJournalRule" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Create Journal Rule" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
