// Models the Web API controllers name through "using TalleRex.EnterpriseServer;" (as in GlobalUsings.cs).
global using IPAddressPool = TalleRex.EnterpriseServer.Base.Servers.IPAddressPool;
