using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Base.MvcWebApi
{
    /// <summary>
    /// Binds the plain parameters of an action from a JSON request body, the way the REST proxies
    /// post them: an action with one such parameter takes the whole body (or the body's only
    /// property when it is named like the parameter); an action with several takes each from the
    /// body's property of the same name (any case). A [FromBody] model beside other such parameters is
    /// one of them: the proxies post it under its name with the rest; so is a parameter that [ApiController]
    /// sends to the query or the body where no attribute of its own names a source. Requests without a
    /// JSON body, and parameters the body does not hold, bind as usual (from the query).
    /// </summary>
    public class PostJsonModelBinderProvider : IModelBinderProvider, IParameterModelConvention
    {
        /// <summary>
        /// The source of the parameters this provider binds. It is greedy, as the body is: the API
        /// explorer describes such a parameter whole instead of walking its model's properties.
        /// </summary>
        public static readonly BindingSource Source = new BindingSource("PostJson", "PostJson", isGreedy: true, isFromRequest: true);

        public static void Register(MvcOptions options)
        {
            var provider = new PostJsonModelBinderProvider();
            options.ModelBinderProviders.Insert(0, provider);
            options.Conventions.Add(provider);
        }

        /// <summary>
        /// Gives <see cref="Source"/> to each action parameter that has no source of its own, and to a
        /// [FromBody] one that has such parameters beside it.
        /// </summary>
        public void Apply(ParameterModel parameter)
        {
            var source = OwnSource(parameter);
            var bodyBesideOthers = source == BindingSource.Body
                && parameter.Action.Parameters.Any(p => p != parameter && TakesJson(p));
            if (!bodyBesideOthers && (source != null || !IsJsonBindable(parameter.ParameterType)))
                return;
            parameter.BindingInfo ??= new BindingInfo();
            parameter.BindingInfo.BindingSource = Source;
        }

        /// <summary>The parameter's source, but for a query or body source that no attribute of the parameter names.</summary>
        private static BindingSource OwnSource(ParameterModel parameter)
        {
            var source = parameter.BindingInfo?.BindingSource;
            var inferred = (source == BindingSource.Query || source == BindingSource.Body)
                && !parameter.Attributes.OfType<IBindingSourceMetadata>().Any();
            return inferred ? null : source;
        }

        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            if (context.Metadata.MetadataKind != ModelMetadataKind.Parameter || context.BindingInfo?.BindingSource != Source)
                return null;

            // The usual binder for the parameter; the explicit source keeps this provider out of it.
            var fallback = context.CreateBinder(context.Metadata, new BindingInfo(context.BindingInfo) { BindingSource = BindingSource.ModelBinding });
            return new PostJsonModelBinder(fallback);
        }

        private static bool TakesJson(ParameterModel parameter)
        {
            var source = OwnSource(parameter);
            return source == Source || source == BindingSource.Body || (source == null && IsJsonBindable(parameter.ParameterType));
        }

        internal static bool IsJsonBindable(Type type)
        {
            return type != typeof(CancellationToken) && !typeof(IFormFile).IsAssignableFrom(type)
                   && !typeof(IFormFileCollection).IsAssignableFrom(type) && !typeof(Stream).IsAssignableFrom(type);
        }
    }

    public class PostJsonModelBinder : IModelBinder
    {
        private const string BodyKey = "TalleRex.PostJsonBody";

        private readonly IModelBinder fallback;

        public PostJsonModelBinder(IModelBinder fallback)
        {
            this.fallback = fallback;
        }

        public async Task BindModelAsync(ModelBindingContext bindingContext)
        {
            var httpContext = bindingContext.HttpContext;
            var contentType = httpContext.Request.ContentType;
            if (contentType == null || contentType.IndexOf("json", StringComparison.OrdinalIgnoreCase) < 0)
            {
                await fallback.BindModelAsync(bindingContext);
                return;
            }

            JToken body;
            try
            {
                body = await ReadBodyAsync(httpContext);
            }
            catch (JsonReaderException ex)
            {
                bindingContext.ModelState.TryAddModelError(bindingContext.ModelName, ex.Message);
                bindingContext.Result = ModelBindingResult.Failed();
                return;
            }
            var token = Select(body, bindingContext);
            if (token == null)
            {
                await fallback.BindModelAsync(bindingContext);
                return;
            }

            var settings = httpContext.RequestServices?.GetService<IOptions<MvcNewtonsoftJsonOptions>>()?.Value.SerializerSettings
                           ?? new JsonSerializerSettings();
            try
            {
                var value = token.ToObject(bindingContext.ModelType, JsonSerializer.Create(settings));
                bindingContext.Result = ModelBindingResult.Success(value);
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is FormatException || ex is InvalidCastException)
            {
                bindingContext.ModelState.TryAddModelError(bindingContext.ModelName, ex.Message);
                bindingContext.Result = ModelBindingResult.Failed();
            }
        }

        /// <summary>
        /// The part of the body that belongs to this parameter, or null when the body has none.
        /// </summary>
        /// <remarks>
        /// A property may also carry the name with the proxies' "TalleRex__" prefix, and a value tuple that a
        /// proxy posts (Item1, Item2 ...) gives the parameters their values in their order.
        /// </remarks>
        internal static JToken Select(JToken body, ModelBindingContext bindingContext)
        {
            if (body == null)
                return null;

            var name = bindingContext.FieldName;
            var bodyParameters = bindingContext.ActionContext.ActionDescriptor.Parameters
                .Where(p => p.BindingInfo?.BindingSource == PostJsonModelBinderProvider.Source).ToList();
            var properties = (body as JObject)?.Properties().ToList();
            var property = properties?.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                                                           || string.Equals(p.Name, "TalleRex__" + name, StringComparison.OrdinalIgnoreCase));

            if (bodyParameters.Count > 1)
                return (property ?? properties?.FirstOrDefault(p => p.Name == "Item" + (bodyParameters.FindIndex(b => b.Name == name) + 1)))?.Value;
            // A plain value (int, string) is held by the body only as its own property, or as the bare body.
            if (body is JObject && !bindingContext.ModelMetadata.IsComplexType)
                return property?.Value;
            return property != null && properties.Count == 1 ? property.Value : body;
        }

        private static async Task<JToken> ReadBodyAsync(HttpContext httpContext)
        {
            if (httpContext.Items.TryGetValue(BodyKey, out var cached))
                return (JToken)cached;

            httpContext.Request.EnableBuffering();
            httpContext.Request.Body.Position = 0;
            string text;
            using (var reader = new StreamReader(httpContext.Request.Body, leaveOpen: true))
                text = await reader.ReadToEndAsync();
            httpContext.Request.Body.Position = 0;

            JToken body = null;
            if (!string.IsNullOrWhiteSpace(text))
            {
                using (var jsonReader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    body = JToken.ReadFrom(jsonReader);
            }
            httpContext.Items[BodyKey] = body;
            return body;
        }
    }
}
