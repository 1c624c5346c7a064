<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.GuestUsers" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:UpdateProgress ID="updateProgress1" runat="server"><ProgressTemplate></ProgressTemplate></asp:UpdateProgress>
<asp:UpdatePanel ID="GuestUserPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdObjectId" runat="server" />
<div id="errorMessagePanel" runat="server">
<div id="errorMessage" runat="server"></div>
</div>
<asp:Panel ID="panelGuestUserDetails" runat="server" />
<asp:Label ID="lblUserName" runat="server" Text="User Name" />
<asp:TextBox ID="txtUserName" runat="server" />
<asp:Label ID="lblDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:Label ID="lblGuestExpirationEdit" runat="server" Text="Guest Expiration Edit" />
<tr:SimpleCheckBox ID="chbGuestExpirationEdit" runat="server" OnCheckedChanged="chbNoExpirationEdit_OnCheckedChanged" AutoPostBack="true" />
<div id="divGuestExpirationEdit" runat="server">
<asp:TextBox ID="txtGuestExpirationEdit" runat="server" />
</div>
<tr:SimpleButton ID="btnEditOk" OnClick="btnEditOk_OnClick" runat="server" Text="OK" />
<tr:SimpleButton ID="btnEditCancel" runat="server" Text="Cancel" />
<asp:UpdateProgress ID="updateProgress2" runat="server"><ProgressTemplate></ProgressTemplate></asp:UpdateProgress>
<asp:UpdatePanel ID="CreateGuestUserPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:HiddenField ID="hdTemplateName" runat="server" />
<asp:HiddenField ID="hdTemplateIdForCreate" runat="server" />
<asp:Label ID="lblEmailAddress" runat="server" Text="Email Address" />
<asp:TextBox ID="txtEmailAddress" runat="server" />
<asp:RegularExpressionValidator ID="valRegEmail" runat="server" ControlToValidate="txtEmailAddress" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" />
<asp:Label ID="lblPersonalMessage" runat="server" Text="Personal Message" />
<asp:TextBox ID="txtPersonalMessage" runat="server" />
<asp:Label ID="lblGuestExpiration" runat="server" Text="Guest Expiration" />
<tr:SimpleCheckBox ID="chbNoExpiration" OnCheckedChanged="chbNoExpiration_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="divExpirationDays" runat="server">
<asp:TextBox ID="txtGuestExpirationDays" runat="server" />
</div>
<tr:SimpleButton ID="btCreateGuestUser" OnClick="btCreateGuestUser_OnClick" runat="server" Text="Create Guest User" />
<tr:SimpleButton ID="btCancelCreating" runat="server" Text="Cancel" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="GuestUsersTable" runat="server">
  <cdt:Column ID="ColumnEdit" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" PropertyName="DisplayName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnSignInName" DisplayName="Sign-in Name" PropertyName="SignInName" Sorted="true" />
  <cdt:Column ID="ColumnEmailAddress" DisplayName="E-mail Address" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Guest Users" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<script type="text/javascript">
    // The guest users table's edit and delete links: posted back to the panel and the "delete" target that Page_Load reads.
    function EditGuestUser(objectId) { __doPostBack('<%= GuestUserPanel.ID %>', objectId); }
    function DeleteGuestUser(objectIdAndUpn) { __doPostBack('delete', objectIdAndUpn); }
</script>
