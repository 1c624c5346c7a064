/*
 * Nested static holder exposing ContactScreenId as a fixed string.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api;

public static class ConnectWiseApiConstants
{
    public static class SystemUserDefinedFields
    {
        public static readonly string ContactScreenId = "ct300";
    }
}
