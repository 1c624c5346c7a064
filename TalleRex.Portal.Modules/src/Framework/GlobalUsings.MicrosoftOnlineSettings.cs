// The Microsoft Online provider settings (ProviderControls/MicrosoftOnlineServices_Settings) name the provider's key helper without its namespace.
global using MosProviderHelper = TalleRex.Providers.MicrosoftOnline.MosProviderHelper;
// The offer price list import names the agreement kinds without their namespace (TalleRex.Providers.Base's Base.MicrosoftOnlineServices one).
global using O365AgreementType = TalleRex.Providers.Base.MicrosoftOnlineServices.O365AgreementType;
