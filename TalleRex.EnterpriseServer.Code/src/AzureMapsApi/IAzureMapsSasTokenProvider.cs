/*
 * Declares one parameterless call that yields an AzureMapsSasToken.
 */
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.AzureMapsApi
{
    public interface IAzureMapsSasTokenProvider
    {
        AzureMapsSasToken GetSasToken();
    }
}
