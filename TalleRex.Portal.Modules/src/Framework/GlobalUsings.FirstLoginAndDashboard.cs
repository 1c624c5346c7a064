// The first-login wizard's proxy settings: the members it reads and esSystem's GetProxySettings answers stand in
// TalleRex.Providers.Base.Common's ProxySettings (TalleRex.Providers.Common's is an empty one of the OS provider).
global using ProxySettings = TalleRex.Providers.Base.Common.ProxySettings;
// The update dashboard's key/value pairs (Key, Value as text): TalleRex.Providers.Base's KeyValue. Only the non-generic name is aliased.
global using KeyValuePair = TalleRex.Providers.Base.Common.KeyValue;
// The update dashboard's package type: TalleRex.Providers.Base's ServerTypes, which AzureDeploy.Update takes.
global using ServerTypes = TalleRex.Providers.Base.OS.ServerTypes;
