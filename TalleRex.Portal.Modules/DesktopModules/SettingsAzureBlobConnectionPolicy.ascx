<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsAzureBlobConnectionPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<div id="Settings" runat="server"></div>
<asp:Label ID="lblEnablePhotos" runat="server" Text="Enable Photos" />
<tr:SimpleCheckBox ID="chkEnablePhotos" runat="server" />
<asp:Label ID="lblAzureBlobConnection" runat="server" Text="Azure Blob Connection" />
<tr:PasswordControl ID="txtAzureBlobConnection" runat="server" />
<asp:Label ID="lblAvailableHours" runat="server" Text="Available Hours" />
<asp:HiddenField ID="SelectedHours" runat="server" />
<tr:BootstrapDropDownList ID="ddlAvailableHours" OnDataBinding="ddlAvailableHours_OnDataBinding" runat="server" />
<tr:CollapsiblePanel ID="secSystemAlbums" runat="server" />
<asp:Panel ID="SystemAlbums" runat="server" />
<asp:GridView ID="gvServiceLevels" runat="server" OnRowCommand="gvServiceLevels_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="Value" HeaderText="System Album" />
    <asp:TemplateField><ItemTemplate>
      <asp:LinkButton ID="cmdEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("Key") %>' CausesValidation="false" Text="Edit" />
      <asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Key") %>' CausesValidation="false" Text="Delete" />
    </ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<asp:Label ID="lblsystemAlbumName" runat="server" Text="system Album Name" />
<asp:TextBox ID="txtSystemAlbumName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireSystemAlbumName" runat="server" ControlToValidate="txtSystemAlbumName" ValidationGroup="CreateSystemAlbums" ErrorMessage="Enter the system album name" />
<tr:SimpleButton ID="btnAddSystemAlbum" runat="server" Text="Add System Album" OnClick="btnAddServiceLevel_Click" ValidationGroup="CreateSystemAlbums" />
<tr:SimpleButton ID="btnUpdateSystemAlbum" runat="server" Text="Update System Album" OnClick="btnUpdateServiceLevel_Click" ValidationGroup="CreateSystemAlbums" />
