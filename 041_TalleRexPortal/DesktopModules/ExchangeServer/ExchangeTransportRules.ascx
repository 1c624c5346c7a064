<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeTransportRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="transportRulesDataTable" runat="server" OnRowCommand="transportRulesDataTable_RowCommand" />
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<tr:QuotaViewer ID="rulesQuota" runat="server" />
