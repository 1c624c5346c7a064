// As GlobalUsings.ProviderModels.cs: the Exchange Online transport-rule editor names these models through the old
// namespace; TalleRex.EnterpriseServer.Client's esExchangeOnline hands back the TalleRex.Providers.Base Base.ExchangeOnlineServices copies aliased here.
global using ExchangeOnlineRMSTemplate = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineRMSTemplate;
global using ExchangeOnlineOMEConfiguration = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration;
