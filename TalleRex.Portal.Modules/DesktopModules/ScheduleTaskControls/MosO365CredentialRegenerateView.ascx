<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.MosO365CredentialRegenerateView" %>
<asp:Label ID="lblDaysBeforeRegenerate" runat="server" Text="Days Before Regenerate" />
<asp:TextBox ID="txtDaysBeforeRegenerate" runat="server" />
<asp:Label ID="lblApplyForAll" runat="server" Text="Apply For All" />
<asp:CheckBox ID="cbApplyForAll" Text="Apply For All" runat="server" />
