/*
 * Portal site names; constants compile into callers, so callers must be rebuilt if a value
 * changes.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public static class PortalSiteNames
    {
        public const string CorePortal = "TalleRex Portal Core";
        public const string WebDavPortal = "TalleRex WebDAV";
        public const string CoreWebDavPortal = "TalleRex CoreWebDAV";
    }
}
