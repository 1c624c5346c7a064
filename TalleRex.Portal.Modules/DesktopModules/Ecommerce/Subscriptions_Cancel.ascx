<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Cancel" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblEndOfPeriod" runat="server" Text="End Of Period" />
<asp:Label ID="lblEndOfPeriodValue" runat="server" Text="End Of Period Value" />
<div id="rowCancellationNote" runat="server">
<asp:Label ID="lblCancellationNote" runat="server" Text="Cancellation Note" />
</div>
<asp:Label ID="lblCancelAtEndOfPeriod" runat="server" Text="Cancel At End Of Period" />
<asp:RadioButton ID="rbCancelAtEndOfPeriod" Text="Cancel At End Of Period" runat="server" GroupName="CancellationMode" Checked="true" />
<div id="rowCancelImmediately" runat="server">
<asp:Label ID="lblCancelImmediately" runat="server" Text="Cancel Immediately" />
<asp:RadioButton ID="rbCancelImmediately" Text="Cancel Immediately" runat="server" GroupName="CancellationMode" />
</div>
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
