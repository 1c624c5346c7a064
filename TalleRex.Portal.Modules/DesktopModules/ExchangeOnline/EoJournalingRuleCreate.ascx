<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoJournalingRuleCreate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Create Journaling Rule" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="RuleUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="locName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valReqName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
