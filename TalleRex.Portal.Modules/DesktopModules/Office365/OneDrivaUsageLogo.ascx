<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.OneDrivaUsageLogo" %>
<asp:Image ID="imageLoading" runat="server" />
<img id="imageBlank" runat="server" alt="" />
<img id="imageOneDrive" runat="server" alt="" />
<img id="imageOneDriveWarning" runat="server" alt="" />
<img id="imageOneDriveError" runat="server" alt="" />
