<%@ Application Language="C#" Inherits="TalleRex.Portal.Global" %>
