// The models the portal's modules name through "using TalleRex.EnterpriseServer;", where an older copy of each stood;
// the one copy is in TalleRex.EnterpriseServer.Base.* (as in GlobalUsings.cs).
global using HostingPlanGroupInfo = TalleRex.EnterpriseServer.Base.Packages.HostingPlanGroupInfo;
global using LicenseManager = TalleRex.EnterpriseServer.Base.Licensing.LicenseManager;
global using ProductCategory = TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory;
