<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.BackupReportEvent_VM" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="TalleRex.Portal.Modules" %>
<asp:TextBox ID="txtDate" OnTextChanged="txtDate_OnTextChanged" AutoPostBack="true" runat="server" />
<asp:Label ID="lblResult" runat="server" Text="Result" />
<tr:BootstrapDropDownList ID="ddlResult" runat="server" OnSelectedIndexChanged="ddlResult_SelectedIndexChanged" AutoPostBack="true" DataTextField="Key" DataValueField="Value" />
<div id="divCustomer" runat="server">
<asp:Label ID="lblCustomer" runat="server" Text="Customer" />
<tr:BootstrapDropDownList ID="ddlCustomer" runat="server" OnSelectedIndexChanged="ddlCustomer_SelectedIndexChanged" AutoPostBack="true" />
</div>
<div id="divLicenseError" runat="server">
<asp:Label ID="lblLicenseError" runat="server" Text="License Error" />
<tr:SimpleCheckBox ID="chkLicenseError" runat="server" />
</div>
<div id="divOffline" runat="server">
<asp:Label ID="lblOffline" runat="server" Text="Offline" />
<tr:SimpleCheckBox ID="SimpleCheckBox1" runat="server" />
</div>
<div id="divConnectError" runat="server">
<asp:Label ID="lblConnectError" runat="server" Text="Connect Error" />
<tr:SimpleCheckBox ID="SimpleCheckBox2" runat="server" />
</div>
<div id="divNotSeen" runat="server">
<asp:Label ID="lblNotSeen" runat="server" Text="Not Seen" />
<tr:SimpleCheckBox ID="chkNotSeen" runat="server" />
</div>
<uc:CynedexDataTable ID="tableObjects" runat="server" ApiUrl='<%# ObjectsDataSourceUrl %>'>
  <cdt:Column ID="ColumnObjectUserName" DisplayName="Device" PropertyName="UserName" />
  <cdt:Column ID="ColumnObjectConnectError" DisplayName="Connect Error" PropertyName="ConnectError" Visible="false" />
  <cdt:Column ID="ColumnObjectObjectName" DisplayName="Object" PropertyName="ObjectName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnObjectLastSeenDate" DisplayName="Last Seen" PropertyName="LastSeenDate" />
  <cdt:Column ID="ColumnObjectSuccessCopies" DisplayName="Success" />
  <cdt:Column ID="ColumnObjectWarningCopies" DisplayName="Warning" />
  <cdt:Column ID="ColumnObjectErrorCopies" DisplayName="Error" />
  <cdt:Column ID="ColumnObjectLastBackupDate" DisplayName="Last Backup" />
  <cdt:Column ID="ColumnObjectDaysSinceLastSeen" DisplayName="Days Since Last Seen" />
  <cdt:Column ID="ColumnObjectResult" DisplayName="Result" />
  <cdt:Column ID="ColumnObjectReason" DisplayName="Reason" />
  <cdt:Column ID="ColumnObjectNotes" DisplayName="Notes" />
  <cdt:Column ID="ColumnObjectStatus" DisplayName="Status" />
  <cdt:Column ID="ColumnObjectActions" DisplayName="" />
</uc:CynedexDataTable>
<uc:CynedexDataTable ID="tableObjectCopies" runat="server" Name="tableObjectCopies" ApiUrl="DataTableHandler.ashx?callMethod=BackupReport.Events.VM.GetObjectCopiesDataSource&Id=">
  <cdt:Column ID="ColumnCopiesExpand" DisplayName="" />
  <cdt:Column ID="ColumnCopiesJobName" DisplayName="Job" />
  <cdt:Column ID="ColumnCopiesJobIsRunning" DisplayName="Running" />
  <cdt:Column ID="ColumnCopiesJobEnabled" DisplayName="Enabled" />
  <cdt:Column ID="ColumnCopiesLastBackupDate" DisplayName="Last Backup" />
  <cdt:Column ID="ColumnCopiesRestorePoints" DisplayName="Restore Points" />
  <cdt:Column ID="ColumnCopiesFullBackupIsOk" DisplayName="Full Backup" />
  <cdt:Column ID="ColumnCopiesLastBackupIsOk" DisplayName="Last Backup Result" />
  <cdt:Column ID="ColumnCopiesLastBackupDateIsOk" DisplayName="Last Backup Date" />
  <cdt:Column ID="ColumnCopiesRestorePointsCountIsOk" DisplayName="Restore Points Count" />
  <cdt:Column ID="ColumnCopiesResult" DisplayName="Result" />
  <cdt:Column ID="ColumnCopiesReason" DisplayName="Reason" />
</uc:CynedexDataTable>
<uc:CynedexDataTable ID="tableObjectHistory" runat="server" Name="tableObjectHistory" ApiUrl="DataTableHandler.ashx?callMethod=BackupReport.Events.VM.GetObjectHistoryDataSource&Id=">
  <cdt:Column ID="ColumnHistoryDate" DisplayName="Date" />
  <cdt:Column ID="ColumnHistorySuccessCopies" DisplayName="Success" />
  <cdt:Column ID="ColumnHistoryWarningCopies" DisplayName="Warning" />
  <cdt:Column ID="ColumnHistoryErrorCopies" DisplayName="Error" />
  <cdt:Column ID="ColumnHistoryLastBackupDate" DisplayName="Last Backup" />
  <cdt:Column ID="ColumnHistoryDaysSinceLastSeen" DisplayName="Days Since Last Seen" />
  <cdt:Column ID="ColumnHistoryResult" DisplayName="Result" />
  <cdt:Column ID="ColumnHistoryReason" DisplayName="Reason" />
  <cdt:Column ID="ColumnHistoryNotes" DisplayName="Notes" />
  <cdt:Column ID="ColumnHistoryStatus" DisplayName="Status" />
</uc:CynedexDataTable>
<uc:CynedexDataTable ID="dtObjectBriefHistory" runat="server" Name="dtObjectBriefHistory" ApiUrl="DataTableHandler.ashx?callMethod=BackupReport.Events.VM.GetObjectBriefHistoryDataSource&Id=">
  <cdt:Column ID="ColumnBriefHistoryCreationTime" DisplayName="Date" />
  <cdt:Column ID="ColumnBriefHistoryReason" DisplayName="Reason" />
  <cdt:Column ID="ColumnBriefHistoryNotes" DisplayName="Notes" />
  <cdt:Column ID="ColumnBriefHistoryStatus" DisplayName="Status" />
  <cdt:Column ID="ColumnBriefHistoryIsArchived" DisplayName="Archived" />
</uc:CynedexDataTable>
<asp:HiddenField ID="hdnCurrentId" runat="server" />
<tr:BootstrapDropDownList ID="ddlReason" runat="server" />
<div id="lblNotes" runat="server"></div>
<asp:TextBox ID="txtNotes" runat="server" />
<div id="lblStatus" runat="server"></div>
<tr:BootstrapDropDownList ID="ddlStatus" runat="server" />
<div id="lblIsArchived" runat="server"></div>
<tr:SimpleCheckBox ID="chkIsArchived" runat="server" />
<div id="rowVeeamMaxLastSeenDaysCount" runat="server"></div>
<asp:Localize ID="locMaxLastSeenDaysCount" runat="server" Text="Max Last Seen Days Count" />
<asp:TextBox ID="txtVeeamMaxLastSeenDaysCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMaxLastSeenDaysCount" runat="server" ControlToValidate="txtVeeamMaxLastSeenDaysCount" ValidationExpression="\d+" ErrorMessage="Enter a valid maximum number of days since last seen" />
<div id="rowVeeamMinRestorePointsCount" runat="server"></div>
<asp:Localize ID="locMinRestorePointsCount" runat="server" Text="Min Restore Points Count" />
<asp:TextBox ID="txtVeeamMinRestorePointsCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMinRestorePointsCount" runat="server" ControlToValidate="txtVeeamMinRestorePointsCount" ValidationExpression="\d+" ErrorMessage="Enter a valid minimum number of restore points" />
<div id="rowVeeamMinCopiesCount" runat="server"></div>
<asp:Localize ID="locMinCopiesCount" runat="server" Text="Min Copies Count" />
<asp:TextBox ID="txtVeeamMinCopiesCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMinCopiesCount" runat="server" ControlToValidate="txtVeeamMinCopiesCount" ValidationExpression="\d+" ErrorMessage="Enter a valid minimum number of copies" />
<tr:SimpleButton ID="btnUpdateHistoryRecord" OnClick="btnUpdateHistoryRecord_OnClick" runat="server" Text="Update" />
<uc:CynedexDataTable ID="tableRestorePoints" runat="server" Name="tableRestorePoints" ApiUrl="DataTableHandler.ashx?callMethod=BackupReport.Events.VM.GetRestorePointsDataSource&Id=">
  <cdt:Column ID="ColumnRestorePointsDate" DisplayName="Date" PropertyName="Date" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnRestorePointsType" DisplayName="Type" PropertyName="Type" Sorted="true" />
  <cdt:Column ID="ColumnRestorePointsStatus" DisplayName="Status" PropertyName="Status" Sorted="true" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<html:HtmlIframe ID="iframeScreenConnect" runat="server" />
<script type="text/javascript">
    // The objects' and copies' links: each loads its table with the row's id, the Id its data source reads;
    // the edit link puts the id in the field that btnUpdateHistoryRecord_OnClick reads and fills the form with the
    // object's last history record (GetLastObjectHistoryItem).
    function showTable(name, id) {
        var table = document.querySelector('[data-mspctable="' + name + '"]');
        table.reload(table.getAttribute('data-mspctable-apiurl').replace(/&Id=.*$/, '') + '&Id=' + encodeURIComponent(id));
    }
    function showCopies(id) { showTable('tableObjectCopies', id); }
    function showHistory(id) { showTable('tableObjectHistory', id); }
    function showBriefHistory(id) { showTable('dtObjectBriefHistory', id); }
    function showRestorePoints(id) { showTable('tableRestorePoints', id); }
    function showEditPopup(id) {
        document.getElementById('<%= hdnCurrentId.ClientID %>').value = id;
        fetch('DataTableHandler.ashx?callMethod=BackupReport.Events.VM.GetLastObjectHistoryItem&Id=' + encodeURIComponent(id), { credentials: 'same-origin' })
            .then(function (response) { return response.json(); })
            .then(function (item) {
                document.getElementById('<%= ddlReason.ClientID %>').value = item.ReasonCode == null ? '' : item.ReasonCode;
                document.getElementById('<%= ddlStatus.ClientID %>').value = item.StatusCode == null ? '' : item.StatusCode;
                document.getElementById('<%= txtNotes.ClientID %>').value = item.Notes || '';
                document.getElementById('<%= chkIsArchived.ClientID %>').checked = item.IsArchived;
                document.getElementById('<%= txtVeeamMaxLastSeenDaysCount.ClientID %>').value = item.MaxLastSeenDaysCount == null ? '' : item.MaxLastSeenDaysCount;
                document.getElementById('<%= txtVeeamMinRestorePointsCount.ClientID %>').value = item.MinRestorePointsCount == null ? '' : item.MinRestorePointsCount;
                document.getElementById('<%= txtVeeamMinCopiesCount.ClientID %>').value = item.MinCopiesCount == null ? '' : item.MinCopiesCount;
            });
    }
    function screenConnectJoin(deviceGuid, itemId) {
        document.getElementById('<%= iframeScreenConnect.ClientID %>').src = '<%= ResolveUrl(EditUrl("device_screen_connect", "SpaceID=" + TalleRex.Portal.PanelRequest.SpaceID)) %>&Id=' + deviceGuid + '&ItemID=' + itemId;
        return false;
    }
</script>
