<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoRetentionPolicyTagEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cp" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<cp:CollapsiblePanel ID="secPolicy" runat="server" />
<asp:Panel ID="Policy" runat="server" />
<asp:HiddenField ID="hdnId" runat="server" />
<asp:Localize ID="locName" runat="server" Text="Name" />
<asp:TextBox ID="txtPolicy" runat="server" />
<asp:RequiredFieldValidator ID="valRequirePolicy" runat="server" ControlToValidate="txtPolicy" ErrorMessage="Enter the policy name" />
<asp:Localize ID="locType" runat="server" Text="Type" />
<tr:BootstrapDropDownList ID="ddTagType" runat="server" />
<asp:Localize ID="locAgeLimitForRetention" runat="server" Text="Age Limit For Retention" />
<tr:QuotaEditor ID="ageLimitForRetention" runat="server" />
<asp:Localize ID="locRetentionAction" runat="server" Text="Retention Action" />
<tr:BootstrapDropDownList ID="ddRetentionAction" runat="server" />
