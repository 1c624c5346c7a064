using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
	/// <summary>Error object</summary>
	public class CrestErrorObject : CrestBaseObject
	{
		/// <summary>
		/// Kept as text; the error example below shows a textual code and a hex error_code.
		/// </summary>
		[JsonProperty("code")]
		public string Code { get; set; }

		/// <summary>
		/// Hex text, so it is not parsed as a number.
		/// </summary>
		[JsonProperty("error_code")]
		public string ErrorCode { get; set; }

        [JsonProperty("message")]
		public string Message { get; set; }
	}

    #region Error example
    /*
      {
        "@type": "Error",
        "code": "InvalidObjectType",
        "error_code": "0x800ccc00",
        "message": "Required parameter object_type not specified."
      }
     */
    #endregion
}
