<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ProviderControls.StorageSpaceServices_Settings" %>

