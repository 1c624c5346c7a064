// The Microsoft Online provider settings (ProviderControls/Settings.3) name the provider's key helper without its namespace.
global using MosProviderHelper = TalleRex.Providers.MicrosoftOnline.MosProviderHelper;
