// As GlobalUsings.ProviderModels.cs: the Exchange Online transport-rule editor names these models through the old
// namespace; 021's esExchangeOnline hands back the 013 Base.ExchangeOnlineServices copies aliased here.
global using ExchangeOnlineRMSTemplate = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineRMSTemplate;
global using ExchangeOnlineOMEConfiguration = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration;
