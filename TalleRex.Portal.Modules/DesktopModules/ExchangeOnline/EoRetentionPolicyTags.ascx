<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoRetentionPolicyTags" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="uc" TagName="EoRetentionPolicyTagEdit" Src="~/DesktopModules/ExchangeOnline/UserControls/EoRetentionPolicyTagEdit.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:HiddenField ID="scroll" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server" OnRowCommand="gvPolicy_RowCommand" ApiUrl="/api/EoRetentionPolicyTags/GetRetentionPolicyTags">
  <cdt:Column ID="ColumnName" DisplayName="Tag" />
  <cdt:Column ID="ColumnCommands" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<uc:EoRetentionPolicyTagEdit ID="editTag" runat="server" />
<tr:SimpleButton ID="btnAddPolicy" runat="server" Text="Add Policy" OnClick="btnAddPolicy_Click" />
<tr:SimpleButton ID="btnUpdatePolicy" runat="server" Text="Update Policy" OnClick="btnUpdatePolicy_Click" />
<tr:SimpleButton ID="btnCancelPolicy" runat="server" Text="Cancel" OnClick="btnCancelPolicy_Click" />
