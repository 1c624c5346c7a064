<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Notes.NotesViewGrid" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocActions" Src="~/DesktopModules/Documentation/DocActions.ascx" %>
<asp:HiddenField ID="hdnReturnViewUrl" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="NotesDataTable" OnRowCommand="NotesDataTable_OnRowCommand" runat="server">
  <cdt:Actions ID="btnAddNoteAction" />
  <cdt:Column ID="ColumnSelect" Checked="true" />
  <cdt:Column ID="ColumnNote" DisplayName="Note" />
  <cdt:Column ID="ColumnTags" DisplayName="Tags" />
  <cdt:Column ID="ColumnCreatedDate" DisplayName="Created" PropertyName="N.CreatedDate" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnUpdatedDate" DisplayName="Updated" PropertyName="N.UpdatedDate" Sorted="true" />
  <cdt:Column ID="ColumnIsPrivate" DisplayName="Private" PropertyName="N.IsPrivate" Sorted="true" />
  <cdt:Column ID="ColumnActions" DisplayName="Actions" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Notes" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnAddNote" OnClick="btnAddNote_OnClick" runat="server" Text="Add Note" />
<uc:DocActions ID="actions" runat="server" CheckboxesName="SelectedVmIds" MessageBoxId="messageBox" LinkedItemType="Note" />
