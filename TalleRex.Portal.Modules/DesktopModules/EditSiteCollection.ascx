<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SharePointOnlinrEditSiteCollection" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Edit Site Collection" />
<tr:SimpleMessageBox ID="localMessageBox" runat="server" />
<div id="tblEditItem" runat="server">
<div id="rowUrl" runat="server"></div>
<asp:Label ID="lblSiteCollectionUrl" runat="server" Text="Site Collection Url" />
<asp:TextBox ID="txtHostName" runat="server" />
<asp:TextBox ID="siteCollection" runat="server" />
<asp:RequiredFieldValidator ID="valRequireHostName" runat="server" ControlToValidate="txtHostName" ErrorMessage="Enter the host name" />
<asp:RegularExpressionValidator ID="valRequireCorrectHostName" runat="server" ControlToValidate="txtHostName" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)+" ErrorMessage="Enter a valid host name" />
<asp:Label ID="lblSiteCollectionOwner" runat="server" Text="Site Collection Owner" />
<tr:BootstrapDropDownList ID="ddlCompanyAdmins" runat="server" DataTextField="DisplayName" DataValueField="LoginName" />
<asp:Label ID="lblSiteCollectionLocaleID" runat="server" Text="Site Collection Locale ID" />
<tr:BootstrapDropDownList ID="ddlLocaleID" runat="server" DataTextField="DisplayName" DataValueField="LCID" />
<asp:Label ID="lblMaxStorage" runat="server" Text="Max Storage" />
<asp:TextBox ID="maxStorage" runat="server" />
<asp:RangeValidator ID="maxStorageValidator" runat="server" ControlToValidate="maxStorage" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Max storage must be a whole number of 0 or more" />
<asp:Label ID="lblWarningStorage" runat="server" Text="Warning Storage" />
<tr:QuotaEditor ID="warningStorage" runat="server" />
<asp:Label ID="lblTitle" runat="server" Text="Title" />
<asp:TextBox ID="txtTitle" runat="server" />
<asp:RequiredFieldValidator ID="valRequireTitle" runat="server" ControlToValidate="txtTitle" ErrorMessage="Enter the title" />
</div>
<div id="tblViewItem" runat="server">
<asp:Label ID="lblSiteCollectionUrl2" runat="server" Text="Site Collection Url2" />
<asp:HyperLink ID="lnkUrl" runat="server" />
<asp:Label ID="lblSiteCollectionOwner2" runat="server" Text="Site Collection Owner2" />
<asp:Literal ID="litSiteCollectionOwner" runat="server" Text="Site Collection Owner" />
<asp:Label ID="lblSiteCollectionLocaleID2" runat="server" Text="Site Collection Locale ID2" />
<asp:Literal ID="litLocaleID" runat="server" Text="Locale ID" />
<asp:Label ID="lblMaxStorageView" runat="server" Text="Max Storage View" />
<asp:TextBox ID="editMaxStorage" runat="server" />
<asp:RangeValidator ID="editMaxStorageBValidator" runat="server" ControlToValidate="editMaxStorage" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Max storage must be a whole number of 0 or more" />
<asp:Label ID="lblWarningStorageView" runat="server" Text="Warning Storage View" />
<tr:QuotaEditor ID="editWarningStorage" runat="server" />
<asp:Label ID="lblTitle2" runat="server" Text="Title2" />
<asp:Literal ID="litTitle" runat="server" Text="Title" />
</div>
<asp:ValidationSummary ID="valSum" runat="server" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
