/*
 * ResultObject whose constructor sets IsSuccess to true, so a new one reports success until
 * changed. It adds a code, an error code and a message.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365ResultObject : ResultObject
    {
        public O365ResultObject()
        {
            IsSuccess = true;
        }

        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public string ErrorCode { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
