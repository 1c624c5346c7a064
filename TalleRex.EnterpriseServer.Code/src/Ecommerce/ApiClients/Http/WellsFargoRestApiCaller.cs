/*
 * Wraps an HttpClient for JSON calls to a Wells Fargo REST gateway. The constructors set up
 * authentication: Basic from a key and secret, a Bearer token, or a Bearer token plus a client
 * certificate loaded from PKCS#12 bytes. Each GET or POST response goes through a status check
 * before its body is deserialized with Json.NET into the requested type. On failure a 400–520 body
 * with an "errors" array becomes a WellsFargoRequestException; any other failure becomes an
 * HttpRequestException carrying the raw body. Headers added through AddRequestHeader apply to
 * every later request on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients.Http
{
	public class WellsFargoRestApiCaller
	{
		private const string Post = "POST";
		private const string Get = "GET";
		private readonly HttpClient _httpClient;

		public WellsFargoRestApiCaller(string consumerKey, string consumerSecret)
		{
			_httpClient = new HttpClient();
			// Basic credentials are the UTF-8 bytes of "key:secret" in Base64, e.g. "a:b" becomes
			// "YTpi".
			var authValue = Convert.ToBase64String(global::System.Text.Encoding.UTF8.GetBytes(consumerKey + ":" + consumerSecret));
			_httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + authValue);
		}

		public WellsFargoRestApiCaller(string authToken, byte[] certificate)
		{
			// The PKCS#12 bytes are loaded with no password and attached to the handler, so the
			// client presents this certificate during TLS.
			var clientCertificate = global::System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12(certificate, null, global::System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.DefaultKeySet);
			HttpClientHandler httpClientHandler = new HttpClientHandler();
			httpClientHandler.ClientCertificates.Add(clientCertificate);
			_httpClient = new HttpClient(httpClientHandler);
			_httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);
		}

		public WellsFargoRestApiCaller(string authToken)
		{
			_httpClient = new HttpClient();
			_httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);
		}
		public void AddRequestHeader(string name, string value)
		{
			_httpClient.DefaultRequestHeaders.Add(name, value);
		}

		public async Task<T> GetAsync<T>(string requestUri)
		{
			var responseMessage = await _httpClient.GetAsync(requestUri).ConfigureAwait(false);

			return await ProcessResultAsync<T>(requestUri, responseMessage, Get).ConfigureAwait(false);
		}

		/// <summary>
		/// These headers go only on this request, on top of the client's default headers.
		/// </summary>
		public async Task<T> GetAsync<T>(string requestUri, Dictionary<string, string> headers)
		{
			using var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
			foreach (var kvp in headers)
			{
				requestMessage.Headers.Add(kvp.Key, kvp.Value);
			}
			var responseMessage = await _httpClient.SendAsync(requestMessage).ConfigureAwait(false);
			return await ProcessResultAsync<T>(requestUri, responseMessage, Get).ConfigureAwait(false);
		}

		/// <summary>
		/// Status is checked first so an error body is never deserialized as T.
		/// </summary>
		private async Task<T> ProcessResultAsync<T>(string url, HttpResponseMessage response, string operation)
		{
			await ProcessStatusCodeAsync(url, response, operation);
			return await ProcessResponseAsync<T>(response).ConfigureAwait(false);
		}

		public async Task<T> PostAsync<T>(string url, object content)
		{
			return await PostAsync<T>(url, content, "application/json").ConfigureAwait(false);
		}

		public async Task<T> PostAsync<T>(string url, object content, string mediaType)
		{
			// A null content becomes an empty string body here; string content is sent unchanged.
			var contentStr = GetContentStr(content ?? "");

			var responseMessage = await _httpClient.PostAsync(url, new StringContent(contentStr, global::System.Text.Encoding.UTF8, mediaType)).ConfigureAwait(false);

			return await ProcessResultAsync<T>(url, responseMessage, Post).ConfigureAwait(false);
		}

		/// <summary>
		/// The response is parsed as a JObject only so that status and errors are checked; the
		/// value is discarded.
		/// </summary>
		public async Task PostAsync(string url, object content)
		{
			var contentStr = GetContentStr(content);

			var responseMessage = await _httpClient.PostAsync(url, new StringContent(contentStr, global::System.Text.Encoding.UTF8, "application/json")).ConfigureAwait(false);
			await ProcessResultAsync<JObject>(url, responseMessage, Post).ConfigureAwait(false);
		}

		private static string GetContentStr(object content)
		{
			var contentStr = content as string;
			if (contentStr == null)
			{
				// Non-string content is serialized indented, with null properties omitted and
				// decimals written through the gateway's DecimalConverter.
				contentStr = JsonConvert.SerializeObject(content, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Converters = new List<JsonConverter>() { new Base.Ecommerce.ApiClients.WellsFargo.DecimalConverter() } });
			}

			return contentStr;
		}

		private async Task ProcessStatusCodeAsync(string url, HttpResponseMessage response, string operation)
		{
			// POST accepts 200, 201 and 204, while GET accepts only 200; the Wells Fargo parse
			// runs first so its structured errors take precedence.
			if (operation == Post)
			{
				if (response.StatusCode != global::System.Net.HttpStatusCode.OK &&
					response.StatusCode != global::System.Net.HttpStatusCode.NoContent &&
					response.StatusCode != global::System.Net.HttpStatusCode.Created)
				{
					await ProcessWellsFargoErrorResponseAsync(url, response).ConfigureAwait(false);

					var errorResponse = await ProcessErrorResponseAsync(response).ConfigureAwait(false);
					throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with " +
													$"StatusCode={response.StatusCode}({(int)response.StatusCode}). {errorResponse}");
				}
			}
			else
			{
				if (response.StatusCode != global::System.Net.HttpStatusCode.OK)
				{
					await ProcessWellsFargoErrorResponseAsync(url, response).ConfigureAwait(false);

					var errorResponse = await ProcessErrorResponseAsync(response).ConfigureAwait(false);
					throw new HttpRequestException($"Http request {operation} '{_httpClient.BaseAddress}{url}' finished with not OK(200) " +
													$"StatusCode={response.StatusCode}({(int)response.StatusCode}). {errorResponse}");
				}
			}
		}

		private async Task ProcessWellsFargoErrorResponseAsync(string url, HttpResponseMessage response)
		{
			// Only 400 to 520 inclusive is inspected; an empty body deserializes to null and falls
			// through to the generic exception.
			if (((int)response.StatusCode >= 400) && ((int)response.StatusCode <= 520))
			{
				var errorResponse = await ProcessResponseAsync<JObject>(response).ConfigureAwait(false);
				if (errorResponse?["errors"] != null)
				{
					// Each error element is mapped by its snake_case fields, and absent fields
					// stay null.
					var errors = errorResponse["errors"].AsJEnumerable().ToList().Select(e => new Base.Ecommerce.ApiClients.WellsFargo.WellsFargoError
					{
						ErrorCode = e["error_code"]?.Value<string>(),
						Description = e["description"]?.Value<string>(),
						FieldName = e["field_name"]?.Value<string>(),
						FieldValue = e["field_value"]?.Value<string>(),
						ApiSpecificationUrl = e["api_specification_url"]?.Value<string>(),
					}).ToArray();

					throw new Base.Ecommerce.ApiClients.WellsFargo.WellsFargoRequestException($"Wells Fargo Gateway request '{_httpClient.BaseAddress}{url}' finished with " +
													$"StatusCode={response.StatusCode}({(int)response.StatusCode})", errors);
				}
			}
		}

		/// <summary>
		/// For reference types an empty body yields null rather than an exception.
		/// </summary>
		public static async Task<T> ProcessResponseAsync<T>(HttpResponseMessage response)
		{
			var stringResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			var result = JsonConvert.DeserializeObject<T>(stringResult);

			return result;
		}

		/// <summary>
		/// HttpClient buffers the response content by default, so the body can be read again after
		/// the Wells Fargo error parse has read it.
		/// </summary>
		private static async Task<string> ProcessErrorResponseAsync(HttpResponseMessage response)
		{
			return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
		}
	}
}
