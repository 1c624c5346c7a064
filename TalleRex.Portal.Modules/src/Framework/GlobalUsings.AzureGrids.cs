// As GlobalUsings.ProviderModels.cs: the Azure, Office 365 and organization-location grids name these models through the
// old namespaces, where TalleRex.Providers.Base holds a second (or empty) copy; the proxies (TalleRex.EnterpriseServer.Client) hand back the copy aliased here.
global using AlertTemplate = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate;
global using GuestUser = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.GuestUser;
global using AzureResource = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureResource;
global using ExchangeAcceptedDomainType = TalleRex.Providers.Base.HostedSolution.ExchangeAcceptedDomainType;
global using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
