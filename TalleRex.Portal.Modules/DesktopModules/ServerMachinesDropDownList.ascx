<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ServerMachinesDropDownList" %>
<%@ Register TagPrefix="uc" TagName="ServerMachineField" Src="~/DesktopModules/ServerMachineField.ascx" %>
<asp:UpdatePanel ID="ServerMachinesUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:ServerMachineField ID="ServerMachineField" runat="server" SelectionMode="Multiple" />
