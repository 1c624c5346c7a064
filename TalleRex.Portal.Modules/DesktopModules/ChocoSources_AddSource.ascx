<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ChocoSourcesAddSource" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valReqName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Localize ID="locUrl" runat="server" Text="Url" />
<asp:TextBox ID="txtUrl" runat="server" />
<asp:RequiredFieldValidator ID="valReqdUrl" runat="server" ControlToValidate="txtUrl" ErrorMessage="Enter the URL" />
<asp:RegularExpressionValidator ID="valRegexUrl" runat="server" ControlToValidate="txtUrl" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid URL" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<asp:ValidationSummary ID="valSummary" runat="server" />
