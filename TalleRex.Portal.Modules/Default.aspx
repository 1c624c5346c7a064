<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DefaultPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
    <%-- jQuery, which the modules' scripts (the data tables' plug-ins) rest on. --%>
    <script src="<%= ResolveUrl("~/Scripts/libs/jquery-1.12.3.min.js") %>"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scriptManager" runat="server" />
        <asp:PlaceHolder ID="skinPlaceHolder" runat="server" />
    </form>
</body>
</html>
