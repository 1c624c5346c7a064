<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Transaction" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ImageUpload" Src="~/DesktopModules/UserControls/ImageUpload.ascx" %>
<asp:Label ID="lblId" runat="server" Text="Id" />
<asp:Label ID="lblIdValue" runat="server" Text="Id Value" />
<asp:Label ID="lblRelatedEntityName" runat="server" Text="Related Entity Name" />
<asp:Label ID="lblRelatedEntityNameValue" runat="server" Text="Related Entity Name Value" />
<asp:Label ID="lblProductName" runat="server" Text="Product Name" />
<asp:Label ID="LblProductNameValue" runat="server" />
<div id="rowTransactionId" runat="server">
<asp:Label ID="lblTransactionId" runat="server" Text="Transaction Id" />
<asp:Label ID="lblTransactionIdValue" runat="server" Text="Transaction Id Value" />
</div>
<div id="rowCheckNumber" runat="server">
<asp:Label ID="lblCheckNumber" runat="server" Text="Check Number" />
<asp:Label ID="lblCheckNumberValue" runat="server" Text="Check Number Value" />
</div>
<asp:Label ID="lblTransactionTypeName" runat="server" Text="Transaction Type Name" />
<asp:Label ID="lblTransactionTypeNameValue" runat="server" Text="Transaction Type Name Value" />
<asp:Label ID="lblPaymentProfileName" runat="server" Text="Payment Profile Name" />
<asp:Label ID="lblPaymentProfileNameValue" runat="server" Text="Payment Profile Name Value" />
<asp:Label ID="lblStartBalance" runat="server" Text="Start Balance" />
<asp:Label ID="lblStartBalanceValue" runat="server" Text="Start Balance Value" />
<asp:Label ID="lblEndBalance" runat="server" Text="End Balance" />
<asp:Label ID="lblEndBalanceValue" runat="server" Text="End Balance Value" />
<asp:Label ID="lblAmount" runat="server" Text="Amount" />
<asp:Label ID="lblAmountValue" runat="server" Text="Amount Value" />
<asp:Label ID="lblComment" runat="server" Text="Comment" />
<asp:Label ID="lblCommentValue" runat="server" Text="Comment Value" />
<asp:Label ID="lblCreatedAt" runat="server" Text="Created At" />
<asp:Label ID="lblCreatedAtValue" runat="server" Text="Created At Value" />
<asp:Label ID="lblAttachment" runat="server" Text="Attachment" />
<tr:FileUpload ID="fileAttachment" runat="server" />
<uc:ImageUpload ID="imageAttachment" runat="server" />
