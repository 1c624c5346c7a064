/*
 * Builds Web API JSON results for any data type using UTF-8 and Json.NET settings that skip
 * reference loops instead of throwing on them.
 */
using System.Net.Http;
using System.Text;
using System.Web.Http.Results;
using Newtonsoft.Json;

namespace TalleRex.WebPortal.Models
{
	public static class JsonResultData<T>
	{
		private static readonly Encoding _encoding = Encoding.UTF8;

        private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		public static JsonResult<T> Build(T data, HttpRequestMessage request)
		{
			return new JsonResult<T>(data, _serializerSettings, _encoding, request);
		}
	}
}
