<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoRetentionPolicyEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:HiddenField ID="hdnId" runat="server" />
<tr:CollapsiblePanel ID="secRetentionPlan" runat="server" />
<asp:Panel ID="RetentionPolicyPanel" runat="server" />
<asp:Label ID="lblRetentionPolicyName" runat="server" Text="Retention Policy Name" />
<asp:TextBox ID="txtRetentionPolicyName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireRetentionPlan" runat="server" ControlToValidate="txtRetentionPolicyName" ErrorMessage="Enter the retention policy name" />
<tr:CollapsiblePanel ID="secRetentionPolicyTags" runat="server" />
<asp:Panel ID="RetentionPolicyTags" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:GridView ID="gvTags" runat="server" OnRowCommand="gvTags_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="Name" HeaderText="Tag" />
    <asp:BoundField DataField="Type" HeaderText="Type" />
    <asp:BoundField DataField="AgeLimitForRetention" HeaderText="Age Limit For Retention" />
    <asp:BoundField DataField="RetentionAction" HeaderText="Retention Action" />
    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' CausesValidation="false" Text="Delete" /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:BootstrapDropDownList ID="ddTags" runat="server" />
<tr:SimpleButton ID="bntAddTag" runat="server" Text="Add Tag" OnClick="bntAddTag_Click" />
