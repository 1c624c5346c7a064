// The SkypeOnline endpoints' federation domain status: 013's DomainStatus (the FederationDomain they read holds it).
global using DomainStatus = TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline.DomainStatus;
