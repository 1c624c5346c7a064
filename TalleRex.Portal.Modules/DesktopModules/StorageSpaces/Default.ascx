<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.EditStorageVolume" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="panelStorageSpaceGeneralSettings" runat="server">
<asp:Localize ID="locName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valReqTxtName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Panel ID="panPath" runat="server" />
<asp:Localize ID="locPath" runat="server" Text="Path" />
<asp:Label ID="lblPath" runat="server" Text="Path" />
<asp:Localize ID="locStorageService" runat="server" Text="Storage Service" />
<asp:Label ID="lblStorageService" runat="server" Text="Storage Service" />
<asp:Localize ID="locCSV" runat="server" Text="CSV" />
<asp:Label ID="lblCSV" runat="server" Text="CSV" />
<asp:Localize ID="locDriveLetter" runat="server" Text="Drive Letter" />
<asp:Label ID="lblDriveLetter" runat="server" Text="Drive Letter" />
<asp:Localize ID="locFileSystem" runat="server" Text="File System" />
<asp:Label ID="lblFileSystem" runat="server" Text="File System" />
<asp:Localize ID="locStorageType" runat="server" Text="Storage Type" />
<asp:Label ID="lblStorageType" runat="server" Text="Storage Type" />
<asp:Panel ID="panCapacity" runat="server">
<asp:Localize ID="locCapacitySize" runat="server" Text="Capacity Size" />
<asp:TextBox ID="txtCapacitySize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireCapacitySize" runat="server" ControlToValidate="txtCapacitySize" ErrorMessage="Enter the capacity size" />
<asp:RangeValidator ID="rangeCapacitySize" runat="server" ControlToValidate="txtCapacitySize" MinimumValue="0" MaximumValue="2147483647" Type="Double" ErrorMessage="Capacity size must be a number of 0 or more" />
</asp:Panel>
<asp:Panel ID="panPerformance" runat="server">
<asp:Localize ID="locPerformanceSize" runat="server" Text="Performance Size" />
<asp:TextBox ID="txtPerformanceSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequirePerformanceSize" runat="server" ControlToValidate="txtPerformanceSize" ErrorMessage="Enter the performance size" />
<asp:RangeValidator ID="rangePerformanceSize" runat="server" ControlToValidate="txtPerformanceSize" MinimumValue="0" MaximumValue="2147483647" Type="Double" ErrorMessage="Performance size must be a number of 0 or more" />
</asp:Panel>
</asp:Panel>
<tr:ItemButtonPanel ID="buttonPanel" OnDeleteClick="buttonPanel_OnDeleteClick" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
