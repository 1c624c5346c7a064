<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TalleRexModuleBase" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%-- The selected user's hosting spaces: rows from api/UserSpaces/GetUserSpaces (UserSpacesDataTable). --%>
<uc:CynedexDataTable ID="TableSpaces" runat="server" ApiUrl="/api/UserSpaces/GetUserSpaces" />
