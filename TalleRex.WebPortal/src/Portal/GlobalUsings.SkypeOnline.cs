// The SkypeOnline endpoints' federation domain status: TalleRex.Providers.Base's DomainStatus (the FederationDomain they read holds it).
global using DomainStatus = TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline.DomainStatus;
