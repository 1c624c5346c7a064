// The Skype module base (namespace TalleRex.Portal.Lync) names the helper that the organization menu uses.
global using SkypeHelper = TalleRex.Portal.Code.Helpers.SkypeHelper;
// The proxies hand back the DNS record of the TalleRex.Providers.Base layer; the domain pages name it through the old namespace.
global using DnsRecord = TalleRex.Providers.Base.DNS.DnsRecord;
