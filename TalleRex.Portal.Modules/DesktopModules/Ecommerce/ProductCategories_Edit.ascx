<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.ProductCategories_Edit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ImageUpload" Src="~/DesktopModules/UserControls/ImageUpload.ascx" %>
<div id="divTitle" runat="server"><asp:Localize ID="locTitle" runat="server" /></div>
<asp:TextBox ID="txtName" runat="server" CssClass="form-control" />
<asp:RequiredFieldValidator ID="valName" runat="server" ControlToValidate="txtName" ValidationGroup="ValGroup" Text="*" ErrorMessage="Enter the name" />
<asp:TextBox ID="txtDescription" runat="server" CssClass="form-control" TextMode="MultiLine" />
<asp:DropDownList ID="ddlParentId" runat="server" CssClass="form-control" DataTextField="Name" DataValueField="Id" />
<uc:ImageUpload ID="imageUpload" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" runat="server" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" OnCancelClick="btnCancel_Click" />
