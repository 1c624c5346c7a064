<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoMailboxListActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineMailboxTypeSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineMailboxTypeSelector.ascx" %>
<%@ Register TagPrefix="ajax" Namespace="AjaxControlToolkit" Assembly="AjaxControlToolkit" %>
<asp:UpdatePanel ID="tblActions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:BootstrapDropDownList ID="ddlEoMailboxesActions" runat="server" />
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<asp:Panel ID="ConvertMailBoxPanel" runat="server" />
<asp:Localize ID="locConvertMailboxHeader" runat="server" Text="Convert Mailbox Header" />
<asp:Literal ID="litConvertMailbox" runat="server" Text="Convert Mailbox" />
<uc:ExchangeOnlineMailboxTypeSelector ID="selMailboxType" runat="server" />
<tr:SimpleButton ID="btnConvertMailbox" runat="server" Text="Convert Mailbox" />
<tr:SimpleButton ID="btnConvertMailboxCancel" runat="server" Text="Cancel" />
<asp:Panel ID="EnablingEmailProtectionReportPanel" runat="server" />
<asp:Localize ID="locEnablingEmailProtectionReportPanel" runat="server" Text="Enabling Email Protection Report Panel" />
<asp:Literal ID="litEmailProtectionReportFrequency" runat="server" Text="Email Protection Report Frequency" />
<tr:BootstrapDropDownList ID="ddlEmailProtectionReportFrequency" runat="server" />
<tr:SimpleButton ID="btnEnablingEmailProtectionReportOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnEnablingEmailProtectionReportCancel" runat="server" Text="Cancel" />
<ajax:ModalPopupExtender ID="Modal" runat="server" />
<asp:Button ID="FakeModalPopupTarget" runat="server" Visible="false" />
