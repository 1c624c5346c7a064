using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi;
using Newtonsoft.Json.Linq;
using Swashbuckle.AspNetCore.SwaggerGen;
using TalleRex.Base.MvcWebApi.Attributes;

namespace TalleRex.Base.MvcWebApi.Swagger
{
    public static class OpaqueTypesSwaggerExtensions
    {
        /// <summary>
        /// Describes the types whose shape is only known at run time (data tables and sets, raw JSON)
        /// as free-form JSON instead of their .NET members.
        /// </summary>
        public static void MapOpaqueTypes(this SwaggerGenOptions options)
        {
            options.MapType<DataTable>(() => new OpenApiSchema { Type = JsonSchemaType.Object });
            options.MapType<DataSet>(() => new OpenApiSchema { Type = JsonSchemaType.Object });
            options.MapType<JObject>(() => new OpenApiSchema { Type = JsonSchemaType.Object });
            options.MapType<JArray>(() => new OpenApiSchema { Type = JsonSchemaType.Array });
            options.MapType<JToken>(() => new OpenApiSchema());
        }
    }

    /// <summary>
    /// Describes the body that <see cref="PostJsonModelBinderProvider"/> binds: the action's plain
    /// parameters leave the query and become the JSON request body, the parameter itself when there
    /// is one, an object with a property per parameter when there are several.
    /// </summary>
    public class CustomOperationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if (!string.Equals(context.ApiDescription.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase) || operation.RequestBody != null)
                return;

            var bodyParameters = context.ApiDescription.ParameterDescriptions
                .Where(p => p.ParameterDescriptor != null && p.Source == PostJsonModelBinderProvider.Source)
                .GroupBy(p => p.ParameterDescriptor.Name)
                .Select(g => g.First().ParameterDescriptor)
                .ToList();
            if (bodyParameters.Count == 0)
                return;

            IOpenApiSchema schema;
            if (bodyParameters.Count == 1)
            {
                schema = context.SchemaGenerator.GenerateSchema(bodyParameters[0].ParameterType, context.SchemaRepository);
            }
            else
            {
                var properties = new Dictionary<string, IOpenApiSchema>();
                foreach (var parameter in bodyParameters)
                    properties[parameter.Name] = context.SchemaGenerator.GenerateSchema(parameter.ParameterType, context.SchemaRepository);
                schema = new OpenApiSchema { Type = JsonSchemaType.Object, Properties = properties };
            }

            var names = new HashSet<string>(bodyParameters.Select(p => p.Name), StringComparer.OrdinalIgnoreCase);
            if (operation.Parameters != null)
            {
                foreach (var parameter in operation.Parameters.Where(p => p.In == ParameterLocation.Query && names.Contains(p.Name)).ToList())
                    operation.Parameters.Remove(parameter);
            }

            operation.RequestBody = new OpenApiRequestBody
            {
                Required = true,
                Content = new Dictionary<string, OpenApiMediaType> { ["application/json"] = new OpenApiMediaType { Schema = schema } }
            };
        }
    }

    /// <summary>
    /// Tags the operations open to AI clients (<see cref="AiExposedAttribute"/> on the action or its
    /// controller) with <see cref="AiTag"/> and gives them the attribute's description when they
    /// have none.
    /// </summary>
    public class AiOperationFilter : IOperationFilter
    {
        public const string AiTag = "AI";

        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var attribute = context.MethodInfo?.GetCustomAttribute<AiExposedAttribute>(true)
                            ?? context.MethodInfo?.DeclaringType?.GetCustomAttribute<AiExposedAttribute>(true);
            if (attribute == null)
                return;

            operation.Tags ??= new HashSet<OpenApiTagReference>();
            operation.Tags.Add(new OpenApiTagReference(AiTag, context.Document));
            if (string.IsNullOrEmpty(operation.Description) && !string.IsNullOrEmpty(attribute.Description))
                operation.Description = attribute.Description;
        }
    }

    /// <summary>
    /// Declares the <see cref="AiOperationFilter.AiTag"/> tag in a document whose operations use it.
    /// </summary>
    public class AiTagDocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            var used = swaggerDoc.Paths?.Values
                .SelectMany(p => p.Operations?.Values ?? Enumerable.Empty<OpenApiOperation>())
                .Any(o => o.Tags != null && o.Tags.Any(t => t.Name == AiOperationFilter.AiTag)) == true;
            if (!used)
                return;

            swaggerDoc.Tags ??= new HashSet<OpenApiTag>();
            if (!swaggerDoc.Tags.Any(t => t.Name == AiOperationFilter.AiTag))
                swaggerDoc.Tags.Add(new OpenApiTag { Name = AiOperationFilter.AiTag, Description = "Endpoints open to AI clients" });
        }
    }
}
