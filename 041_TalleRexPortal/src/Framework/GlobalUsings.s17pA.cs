// The first-login wizard's proxy settings: the members it reads and esSystem's GetProxySettings answers stand in
// TalleRex.Providers.Base.Common's ProxySettings (TalleRex.Providers.Common's is an empty one of the OS provider).
global using ProxySettings = TalleRex.Providers.Base.Common.ProxySettings;
