<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.DistributionGroups.ExchangeOnlineDistributionGroups" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DistributionListsImport" Src="~/DesktopModules/ExchangeOnline/UserControls/DistributionListsImport.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnCreateList" runat="server" OnClick="btnCreateList_Click" />
<uc:DistributionListsImport ID="btnDistributionListsImport" OnImportFinished="btnDistributionListsImport_OnImportFinished" runat="server" />
<asp:HiddenField ID="EditUrlValue" OnLoad="EditUrlValue_Load" runat="server" />
