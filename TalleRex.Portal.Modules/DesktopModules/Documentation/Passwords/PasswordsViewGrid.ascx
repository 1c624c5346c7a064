<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Passwords.PasswordsViewGrid" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocActions" Src="~/DesktopModules/Documentation/DocActions.ascx" %>
<asp:HiddenField ID="hdnReturnViewUrl" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="PasswordsDataTable" OnRowCommand="PasswordsDataTable_OnRowCommand" runat="server">
  <cdt:Actions ID="btnAddPasswordAction" />
  <cdt:Column ID="ColumnSelect" Checked="true" />
  <cdt:Column ID="ColumnPassword" DisplayName="Password" PropertyName="Description" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnTags" DisplayName="Tags" />
  <cdt:Column ID="ColumnCreatedDate" DisplayName="Created" PropertyName="CreatedDate" Sorted="true" />
  <cdt:Column ID="ColumnUpdatedDate" DisplayName="Updated" PropertyName="UpdatedDate" Sorted="true" />
  <cdt:Column ID="ColumnIsPrivate" DisplayName="Private" PropertyName="IsPrivate" Sorted="true" />
  <cdt:Column ID="ColumnIsDisabled" DisplayName="Disabled" PropertyName="DeletedAt" Sorted="true" />
  <cdt:Column ID="ColumnActions" DisplayName="Actions" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Passwords" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnAddPassword" OnClick="btnAddPassword_OnClick" runat="server" Text="Add Password" />
<uc:DocActions ID="actions" runat="server" CheckboxesName="SelectedVmIds" MessageBoxId="messageBox" LinkedItemType="Password" />
<tr:SimpleCheckBox ID="ShowDeleted" runat="server" />
