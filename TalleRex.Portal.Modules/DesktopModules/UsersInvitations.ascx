<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UsersInvitations" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:UpdatePanel ID="RejectInvitePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdUserId" runat="server" />
<asp:Label ID="lblReason" runat="server" Text="Reason" />
<asp:TextBox ID="txtReason" runat="server" />
<tr:SimpleButton ID="btRejectInvitation" OnClick="btRejectInvitation_OnClick" runat="server" Text="Reject Invitation" />
<tr:SimpleButton ID="btCancel" runat="server" Text="Cancel" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="UsersInvitationsDataTable" OnRowCommand="UsersInvitationsDataTable_OnRowCommand" runat="server" ApiUrl="/api/UsersInvitations/GetUsersInvitationsPage">
  <cdt:CustomFilters FiltersBlockId="usersInvitationsFilters" />
  <cdt:Column ID="ColumnUserName" DisplayName="Account Name" PropertyName="UserName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEmail" DisplayName="E-mail" />
  <cdt:Column ID="ColumnPhone" DisplayName="Phone" />
  <cdt:Column ID="ColumnRegenerateAndSend" />
  <cdt:Column ID="ColumnReject" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Users Invitations" />
<div id="usersInvitationsFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server"><asp:ListItem Value="UserName" Text="Account Name" /></tr:BootstrapDropDownList>
</div>
<script type="text/javascript">
    // The table's reject link: posted back to the panel whose target Page_Load reads, which keeps the user id for btRejectInvitation.
    function RejectInvitation(userId) { __doPostBack('<%= RejectInvitePanel.ID %>', userId); }
</script>
