<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.DocActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelector" Src="~/DesktopModules/Documentation/Tags/TagSelector.ascx" %>
<tr:BootstrapDropDownList ID="ddlActions" runat="server"><asp:ListItem Value="None" Text="Select an Action" /><asp:ListItem Value="SetRequiresAuthorization" Text="Set Requires Authorization" /><asp:ListItem Value="AddPeersWithAccess" Text="Add Peers With Access" /><asp:ListItem Value="DeletePeersWithAccess" Text="Delete Peers With Access" /><asp:ListItem Value="AddUsersTag" Text="Add Users Tag" /><asp:ListItem Value="DeleteUsersTag" Text="Delete Users Tag" /><asp:ListItem Value="AddLocationsTag" Text="Add Locations Tag" /><asp:ListItem Value="DeleteLocationsTag" Text="Delete Locations Tag" /><asp:ListItem Value="AddDevicesTag" Text="Add Devices Tag" /><asp:ListItem Value="DeleteDevicesTag" Text="Delete Devices Tag" /></tr:BootstrapDropDownList>
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<asp:Localize ID="locSetRequiresAuthorization" runat="server" Text="Set Requires Authorization" />
<asp:Literal ID="litSetRequiresAuthorization" runat="server" Text="Set Requires Authorization" />
<tr:SimpleCheckBox ID="chkSetRequiresAuthorization" runat="server" />
<asp:Localize ID="locAddPeersWithAccess" runat="server" Text="Add Peers With Access" />
<asp:Localize ID="locDeletePeersWithAccess" runat="server" Text="Delete Peers With Access" />
<asp:Literal ID="lblPeersWithAccess" runat="server" Text="Peers With Access" />
<uc:TagSelector ID="tagPeersWithAccess" runat="server" TagType="PeerAccess" />
<asp:Literal ID="lblPeriod" runat="server" Text="Period" />
<tr:BootstrapDropDownList ID="ddlPeriod" runat="server" />
<asp:Localize ID="locAddUsersTags" runat="server" Text="Add Users Tags" />
<asp:Localize ID="locDeleteUsersTags" runat="server" Text="Delete Users Tags" />
<asp:Literal ID="lblUserTags" runat="server" Text="User Tags" />
<uc:TagSelector ID="tagUsersTags" runat="server" TagType="User" />
<asp:Localize ID="locAddDevicesTags" runat="server" Text="Add Devices Tags" />
<asp:Localize ID="locDeleteDevicesTags" runat="server" Text="Delete Devices Tags" />
<asp:Literal ID="lblDevicesTags" runat="server" Text="Devices Tags" />
<uc:TagSelector ID="tagDevicesTag" runat="server" TagType="Device" />
<asp:Localize ID="locAddLocationsTags" runat="server" Text="Add Locations Tags" />
<asp:Localize ID="locDeleteLocationsTags" runat="server" Text="Delete Locations Tags" />
<asp:Literal ID="lblLocationsTags" runat="server" Text="Locations Tags" />
<uc:TagSelector ID="tagLocationsTag" runat="server" TagType="Location" />
<tr:SimpleButton ID="btnModalOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
