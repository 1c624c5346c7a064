/*
 * Declares a lookup that turns a latitude and longitude into image bytes.
 */
namespace TalleRex.EnterpriseServer.Code.AzureMapsApi
{
    public interface IAzureMapsApiClient
    {
        byte[] GetMapImage(double latitude, double longitude);
    }
}
