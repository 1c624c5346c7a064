// Namespace ExchangeTransportRuleEdit imports under an alias and takes no type from; declared so that the directive
// resolves (as Namespaces.cs does for the others).
namespace TalleRex.Providers.ExchangeServer { }
