<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LocationAllocateIPAddresses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="AllocatePackageLocationIPAddress" Src="~/DesktopModules/ExchangeServer/AllocatePackageLocationIPAddress.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:AllocatePackageLocationIPAddress ID="allocateAddresses" runat="server" />
