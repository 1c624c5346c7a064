/*
 * Groups five GUID strings, each a public static field named after a Read property, for use
 * without creating an instance.
 */
namespace TalleRex.Providers.Base.HostedSolution.ACL
{
    public class AdProperties
    {
        public AdProperties() { }

        public static string ReadCn = "bf96793f-0de6-11d0-a285-00aa003049e2";
        public static string ReadCanonicalName = "9a7ad945-ca53-11d1-bbd0-0080c76670c0";
        public static string ReadDistinguishedName = "bf9679e4-0de6-11d0-a285-00aa003049e2";
        public static string ReadGpLink = "f30e3bbe-9ff0-11d1-b603-0000f80367c1";
        public static string ReadGpOption = "f30e3bbf-9ff0-11d1-b603-0000f80367c1";
    }
}
