/*
 * Adds secret masking to the MVC Newtonsoft.Json output. AddSecretMasking installs a
 * SecretMaskingContractResolver tied to the current HTTP context. It also wraps every DataTable
 * and DataSet converter so that string cells are masked on a copy whenever the resolver's
 * MaskForAi allows it. ReturnsSecretsAttribute marks an action by setting a flag in the request's
 * Items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using TalleRex.EnterpriseServer.Base.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TalleRex.EnterpriseServer.BaseApiService;

/// <summary>
/// Marks an endpoint action whose response legitimately carries secrets (passwords, DnsKeys, API keys, credentials).
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class ReturnsSecretsAttribute : ActionFilterAttribute
{
    internal const string ItemKey = "TalleRex.ReturnsSecrets";

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        context.HttpContext.Items[ItemKey] = true;
    }
}

/// <summary>
/// Registers the secret-masking serializer.
/// </summary>
public static class SecretMaskingServiceCollectionExtensions
{
    public static IServiceCollection AddSecretMasking(this IServiceCollection services)
    {
        services.AddOptions<MvcNewtonsoftJsonOptions>()
            .Configure<IHttpContextAccessor>((option, accessor) =>
            {
                SecretMaskingContractResolver resolver = SecretMaskingContractResolver.ForHttp(accessor);
                // Keeps the current naming strategy when the existing resolver is a
                // DefaultContractResolver, so property names stay the same. Otherwise camel case
                // is used.
                resolver.NamingStrategy = option.SerializerSettings.ContractResolver is DefaultContractResolver existingResolver
                    ? existingResolver.NamingStrategy
                    : new CamelCaseNamingStrategy();
                option.SerializerSettings.ContractResolver = resolver;
                // The converters get MaskForAi as a delegate that is invoked on every write, so
                // the decision is made per response.
                AiDataMaskingConverter.Wrap(option.SerializerSettings.Converters, resolver.MaskForAi);
            });
        return services;
    }
}

/// <summary>
/// Masks string columns in serialized DataTables/DataSets. Active only for AI callers.
/// </summary>
public sealed class AiDataMaskingConverter : JsonConverter
{
    private readonly JsonConverter _inner;
    private readonly Func<bool> _maskForAi;

    public AiDataMaskingConverter(JsonConverter inner, Func<bool> maskForAi)
    {
        _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        // A null predicate becomes one that always returns false, and the wrapper then never
        // masks.
        _maskForAi = maskForAi ?? (() => false);
    }

    public static void Wrap(IList<JsonConverter> converters, Func<bool> maskForAi)
    {
        // Replaces converters that handle DataTable or DataSet with a wrapper in place. The is-not
        // check stops a second call from wrapping them twice.
        for (int i = 0; i < converters.Count; i++)
            if (converters[i] is not AiDataMaskingConverter && (converters[i].CanConvert(typeof(DataTable)) || converters[i].CanConvert(typeof(DataSet))))
                converters[i] = new AiDataMaskingConverter(converters[i], maskForAi);

        // The wrapper forwards CanConvert, so wrapped converters satisfy these checks.
        // Newtonsoft's stock converters are added only when nothing handles the type.
        if (!converters.Any(c => c.CanConvert(typeof(DataTable))))
            converters.Add(new AiDataMaskingConverter(new DataTableConverter(), maskForAi));
        if (!converters.Any(c => c.CanConvert(typeof(DataSet))))
            converters.Add(new AiDataMaskingConverter(new DataSetConverter(), maskForAi));
    }

    public override bool CanRead => _inner.CanRead;
    public override bool CanWrite => _inner.CanWrite;
    public override bool CanConvert(Type objectType) => _inner.CanConvert(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        => _inner.ReadJson(reader, objectType, existingValue, serializer);

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Masks only when the predicate returns true at write time. Otherwise the value goes to
        // the inner converter unchanged, and reads always pass straight through.
        if (_maskForAi())
        {
            if (value is DataSet ds)
            {
                ds = ds.Copy(); // never mutate live result data
                foreach (DataTable t in ds.Tables) MaskTable(t);
                value = ds;
            }
            else if (value is DataTable dt)
            {
                value = MaskTable(dt.Copy());
            }
        }
        _inner.WriteJson(writer, value, serializer);
    }

    private static DataTable MaskTable(DataTable table)
    {
        // Touches only string columns without an Expression, because computed columns take their
        // values from it. ReadOnly is cleared so the assignment below does not throw.
        List<DataColumn> columns = table.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(string) && string.IsNullOrEmpty(c.Expression)).ToList();
        foreach (DataColumn column in columns)
        {
            column.ReadOnly = false;
            // A column whose name is a secret key has each cell masked with SecretMask.Mask, and
            // other columns get AiSecretNames.MaskText. Non-string cells such as DBNull stay as
            // they are.
            bool wholeColumn = AiSecretNames.IsSecretKey(column.ColumnName);
            foreach (DataRow row in table.Rows)
                if (row[column] is string text)
                    row[column] = wholeColumn ? SecretMask.Mask(text) : AiSecretNames.MaskText(text);
        }
        return table;
    }
}
