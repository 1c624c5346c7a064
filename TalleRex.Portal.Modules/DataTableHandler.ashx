<%@ WebHandler Language="C#" Class="TalleRex.Portal.DataTableHandler" %>
