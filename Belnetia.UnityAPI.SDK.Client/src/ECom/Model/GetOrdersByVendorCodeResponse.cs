/*
 * Response to an order lookup by vendor code, adding the found order to the base response fields.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model 
{
   public  class GetOrdersByVendorCodeResponse : UnityAPIResponse
   {
       public GetOrdersByVendorCodeResponse_Order Order { get; set; }
   }

}
