<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.AddStorageVolume" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Panel ID="panelStorageSpaceGeneralSettings" runat="server" />
<asp:Localize ID="locName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valReqTxtName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Localize ID="lblStorageService" runat="server" Text="Storage Service" />
<tr:BootstrapDropDownList ID="ddlStorageService" OnSelectedIndexChanged="ddlStorageService_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:RequiredFieldValidator ID="valReqStorageService" runat="server" ControlToValidate="ddlStorageService" ErrorMessage="Select the storage service" />
<asp:Localize ID="lblFileSystem" runat="server" Text="File System" />
<tr:BootstrapDropDownList ID="ddlFileSystem" runat="server" />
<asp:RequiredFieldValidator ID="valReqFileSy" runat="server" ControlToValidate="ddlFileSystem" ErrorMessage="Select the file system" />
<asp:Localize ID="locStorageType" runat="server" Text="Storage Type" />
<asp:RadioButtonList ID="radGroup" OnSelectedIndexChanged="radGroup_OnSelectedIndexChanged" AutoPostBack="true" runat="server">
<asp:ListItem Value="Capacity" Selected="True" />
<asp:ListItem Value="Mixed" />
<asp:ListItem Value="Performance" />
</asp:RadioButtonList>
<asp:Localize ID="locStorageTypeInfo" runat="server" Text="Storage Type Info" />
<asp:Localize ID="locStoragTypeVariantsInfo" runat="server" Text="Storag Type Variants Info" />
<asp:Panel ID="panCapacity" runat="server">
<asp:Localize ID="locCapacitySize" runat="server" Text="Capacity Size" />
<asp:TextBox ID="txtCapacitySize" runat="server" />
<asp:Label ID="labCapacityFreeSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireCapacitySize" runat="server" ControlToValidate="txtCapacitySize" ErrorMessage="Enter the capacity size" />
<asp:RangeValidator ID="rangeCapacitySize" runat="server" ControlToValidate="txtCapacitySize" MinimumValue="0" MaximumValue="2147483647" Type="Double" ErrorMessage="Capacity size must be a number of 0 or more" />
</asp:Panel>
<asp:Panel ID="panPerformance" runat="server">
<asp:Localize ID="locPerformanceSize" runat="server" Text="Performance Size" />
<asp:TextBox ID="txtPerformanceSize" runat="server" />
<asp:Label ID="labPerformanceFreeSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequirePerformanceSize" runat="server" ControlToValidate="txtPerformanceSize" ErrorMessage="Enter the performance size" />
<asp:RangeValidator ID="rangePerformanceSize" runat="server" ControlToValidate="txtPerformanceSize" MinimumValue="0" MaximumValue="2147483647" Type="Double" ErrorMessage="Performance size must be a number of 0 or more" />
</asp:Panel>
<asp:Localize ID="locTotalSize" runat="server" Text="Total Size" />
<tr:Gauge ID="gauTotalSize" runat="server" />
<asp:Localize ID="locTotalText" runat="server" Text="Total Text" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
