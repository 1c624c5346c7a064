<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.DevicesRemoteUsers" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="RemoteAdImport" Src="~/DesktopModules/ExchangeServer/UserControls/RemoteAdImport.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="OrganizationUserSelectorField" Src="~/DesktopModules/ExchangeServer/UserControls/OrganizationUserSelectorField.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Devices Remote Users" />
<asp:Localize ID="locSyncDirection" runat="server" Text="Sync Direction" />
<asp:HyperLink ID="lnkSyncDirection" runat="server" />
<asp:Label ID="lblEmptyDevices" runat="server" Text="Empty Devices" />
<div id="divTabs" runat="server">
<ul class="nav nav-tabs">
<asp:Repeater ID="deviceTabsRepeater" runat="server"><ItemTemplate><li class='<%# (int)Eval("ID") == SelectedDeviceId ? "active" : "" %>'><a href='<%# ResolveUrl(GetRemoteDeviceUrl(Eval("ID"))) %>' title='<%# GetDeviceStatusTitle((TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo)Container.DataItem) %>'><span class='<%# GetDeviceStatus((TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo)Container.DataItem) %>'></span> <%# Eval("Name") %></a></li></ItemTemplate></asp:Repeater>
</ul>
</div>
<div id="divTabContent" runat="server">
<uc:RemoteAdImport ID="RemoteImport" runat="server" />
<tr:BootstrapDropDownList ID="ddlDeviceCommands" runat="server" />
<asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<tr:BootstrapDropDownList ID="ddlItemsPerPage" runat="server" OnSelectedIndexChanged="ddlItemsPerPage_SelectedIndexChanged" AutoPostBack="true" />
<tr:SearchBox ID="searchBox" runat="server" />
<asp:GridView ID="gvRemoteUsers" DataSourceID="odsRemoteUsers" DataKeyNames="Id" AllowPaging="true" AllowSorting="true" OnDataBound="gvRemoteUsers_OnDataBound" OnPageIndexChanged="gvRemoteUsers_OnPageIndexChanged" OnRowCommand="gvRemoteUsers_OnRowCommand" runat="server" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="DisplayName" HeaderText="Display Name" SortExpression="DisplayName" />
    <asp:BoundField DataField="UserPrincipalName" HeaderText="User Principal Name" SortExpression="UserPrincipalName" />
    <asp:TemplateField HeaderText="Mapped Account"><ItemTemplate><uc:OrganizationUserSelectorField ID="MappedAccountSelector" runat="server" SelectedAccountId='<%# Eval("MappedAccountId") %>' /><asp:HyperLink ID="lnkMappedUser" runat="server" NavigateUrl='<%# GetUserUrl(Eval("MappedAccountId")) %>' Text='<%# Eval("MappedAccount") %>' Visible='<%# (int)Eval("MappedAccountId") > 0 %>' /><asp:HyperLink ID="lnkNewUser" runat="server" NavigateUrl='<%# GetNewUserUrl(Eval("Id")) %>' Text='<%# GetString("lnkNewUser.Text") %>' Visible='<%# (int)Eval("MappedAccountId") == 0 %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="cmdDetach" runat="server" CommandName="DetachItem" CommandArgument='<%# Eval("Id") %>' Text="Detach" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:ObjectDataSource ID="odsRemoteUsers" runat="server" TypeName="TalleRex.Portal.WindowsAgentHelper" SelectMethod="GetRemoteAdUsersPaged" SelectCountMethod="GetRemoteAdUsersPagedCount" EnablePaging="true" SortParameterName="sortColumn" MaximumRowsParameterName="maximumRows" StartRowIndexParameterName="startRowIndex">
  <SelectParameters>
    <asp:Parameter Name="deviceId" Type="Int32" DefaultValue="0" />
    <asp:Parameter Name="isImported" Type="Boolean" DefaultValue="true" />
    <asp:Parameter Name="filterColumn" Type="String" DefaultValue="" />
    <asp:ControlParameter Name="filterValue" ControlID="searchBox" PropertyName="Text" Type="String" DefaultValue="" />
  </SelectParameters>
</asp:ObjectDataSource>
<asp:Button ID="btnSave" OnClick="btnSave_OnClick" runat="server" Text="Save" />
</div>
<asp:HiddenField ID="hdnShowCreateNewModel" runat="server" />
<tr:BootstrapDropDownList ID="ddlDomains" runat="server" />
<div id="rowServiceLevel" runat="server">
<tr:BootstrapDropDownList ID="ddlServiceLevels" runat="server" />
<asp:RequiredFieldValidator ID="reqServiceLevels" runat="server" ControlToValidate="ddlServiceLevels" InitialValue="0" ValidationGroup="ServiceLevel" ErrorMessage="Select a service level" />
</div>
<asp:Button ID="btnAddNew" OnClick="btnAddNew_OnClick" runat="server" Text="Add New" />
