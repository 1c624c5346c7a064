<%@ WebService Class="TalleRex.Core.Web.WebServices.ServerInfo" %>
