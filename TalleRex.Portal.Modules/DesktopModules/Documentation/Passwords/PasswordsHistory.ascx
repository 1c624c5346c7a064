<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Passwords.PasswordsHistory" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PasswordsLogTabs" Src="~/DesktopModules/Documentation/Passwords/PasswordsLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:PasswordsLogTabs ID="tabs" runat="server" SelectedTab="linked_item_history" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="PasswordsHistoryDataTable" runat="server">
  <cdt:Column ID="ColumnVersion" DisplayName="Version" PropertyName="Version" Sorted="true" />
  <cdt:Column ID="ColumnEnabled" DisplayName="Status" PropertyName="Enabled" Sorted="true" />
  <cdt:Column ID="ColumnNotBefore" DisplayName="Activation Date" PropertyName="NotBefore" Sorted="true" />
  <cdt:Column ID="ColumnExpires" DisplayName="Expiration Date" PropertyName="Expires" Sorted="true" />
  <cdt:Column ID="ColumnShow" DisplayName="" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Passwords History" />
<asp:Label ID="lblPassword" runat="server" Text="Password" />
<asp:TextBox ID="txtPassword" runat="server" />
<script type="text/javascript">
    // The history's Show link ("id|version"): the version's password, from GetValue, in the field below the table.
    function showPassword(id) {
        fetch('DataTableHandler.ashx?callMethod=Passwords.GetValue&Id=' + encodeURIComponent(id), { credentials: 'same-origin' })
            .then(function (response) { return response.json(); })
            .then(function (result) { document.getElementById('<%= txtPassword.ClientID %>').value = result.Value; });
    }
</script>
