/*
 * The constructor sets IsSuccess, so a new result reads as successful until a caller records a
 * failure code or message.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public class O365ResultObject : ResultObjects.ResultObject
    {
        public O365ResultObject()
        {
            this.IsSuccess = true;
        }
        public int Code { get; set; }

        public string ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
