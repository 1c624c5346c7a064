<%@ Application Language="C#" Inherits="TalleRex.Server.Global" %>
