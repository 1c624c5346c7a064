<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.BackupReportEvent_VM" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="TalleRex.Portal.Modules" %>
<asp:TextBox ID="txtDate" OnTextChanged="txtDate_OnTextChanged" AutoPostBack="true" runat="server" />
<asp:Label ID="lblResult" runat="server" Text="Result" />
<tr:BootstrapDropDownList ID="ddlResult" runat="server" OnSelectedIndexChanged="ddlResult_SelectedIndexChanged" AutoPostBack="true" DataTextField="Key" DataValueField="Value" />
<div id="divCustomer" runat="server"></div>
<asp:Label ID="lblCustomer" runat="server" Text="Customer" />
<tr:BootstrapDropDownList ID="ddlCustomer" runat="server" OnSelectedIndexChanged="ddlCustomer_SelectedIndexChanged" AutoPostBack="true" />
<div id="divLicenseError" runat="server"></div>
<asp:Label ID="lblLicenseError" runat="server" Text="License Error" />
<tr:SimpleCheckBox ID="chkLicenseError" runat="server" />
<div id="divOffline" runat="server"></div>
<asp:Label ID="lblOffline" runat="server" Text="Offline" />
<tr:SimpleCheckBox ID="SimpleCheckBox1" runat="server" />
<div id="divConnectError" runat="server"></div>
<asp:Label ID="lblConnectError" runat="server" Text="Connect Error" />
<tr:SimpleCheckBox ID="SimpleCheckBox2" runat="server" />
<div id="divNotSeen" runat="server"></div>
<asp:Label ID="lblNotSeen" runat="server" Text="Not Seen" />
<tr:SimpleCheckBox ID="chkNotSeen" runat="server" />
<uc:CynedexDataTable ID="tableObjects" runat="server" />
<uc:CynedexDataTable ID="tableObjectCopies" runat="server" />
<uc:CynedexDataTable ID="tableObjectHistory" runat="server" />
<uc:CynedexDataTable ID="dtObjectBriefHistory" runat="server" />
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
<asp:RegularExpressionValidator ID="valRegexMaxLastSeenDaysCount" runat="server" ControlToValidate="txtVeeamMaxLastSeenDaysCount" ValidationExpression=".*" />
<div id="rowVeeamMinRestorePointsCount" runat="server"></div>
<asp:Localize ID="locMinRestorePointsCount" runat="server" Text="Min Restore Points Count" />
<asp:TextBox ID="txtVeeamMinRestorePointsCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMinRestorePointsCount" runat="server" ControlToValidate="txtVeeamMinRestorePointsCount" ValidationExpression=".*" />
<div id="rowVeeamMinCopiesCount" runat="server"></div>
<asp:Localize ID="locMinCopiesCount" runat="server" Text="Min Copies Count" />
<asp:TextBox ID="txtVeeamMinCopiesCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMinCopiesCount" runat="server" ControlToValidate="txtVeeamMinCopiesCount" ValidationExpression=".*" />
<tr:SimpleButton ID="btnUpdateHistoryRecord" OnClick="btnUpdateHistoryRecord_OnClick" runat="server" />
<uc:CynedexDataTable ID="tableRestorePoints" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<html:HtmlIframe ID="iframeScreenConnect" runat="server" />
