<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.BulkApplyLicense" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Panel ID="SelectLicensePanel" runat="server" />
<asp:Localize ID="headerMessage" runat="server" />
<asp:Label ID="lblNewLicense" runat="server" Text="New License" />
<tr:BootstrapDropDownList ID="ddNewLicense" runat="server" />
<asp:Button ID="btnAssign" runat="server" Text="Assign" OnClick="btnAssign_Click" />
<asp:Button ID="btnCancelNewLicense" runat="server" Text="Cancel" />
<asp:Button ID="btnSelectLicenseFake" runat="server" Visible="false" />
<ajax:ModalPopupExtender ID="NewLicenseModal" runat="server" />
<asp:Panel ID="AssignResultsPanel" runat="server" />
<asp:Localize ID="headerAssignResults" runat="server" />
<asp:Literal ID="litSelectedLicense" runat="server" Text="Selected License" />
<asp:GridView ID="gvAssignResults" runat="server" />
<asp:Button ID="btnCancelAssignResults" runat="server" Text="Close" />
<asp:Button ID="btnAssignResultsFake" runat="server" Visible="false" />
<ajax:ModalPopupExtender ID="AssignResultsModal" runat="server" />
