<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoRetentionPolicyCreate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoRetentionPolicyEdit" Src="~/DesktopModules/ExchangeOnline/UserControls/EoRetentionPolicyEdit.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Create Retention Policy" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:EoRetentionPolicyEdit ID="policyEdit" runat="server" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
