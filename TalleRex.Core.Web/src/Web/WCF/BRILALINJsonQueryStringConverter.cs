/*
 * Converts WCF query-string parameters between strings and typed values. A type with a
 * TypeConverterAttribute uses that converter, and every other type goes through Json.NET. A null
 * string gives the type's default value. Resolved converters are cached per type in one static
 * dictionary, which all instances share under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using Newtonsoft.Json;

namespace TalleRex.Core.Web.WCF
{
    public class BRILALINJsonQueryStringConverter : JsonQueryStringConverter
    {
        /// <summary>
        /// Only types whose attribute produced a converter are stored here, so types without one
        /// are checked by reflection again on each call.
        /// </summary>
        private static Dictionary<Type, TypeConverter> converters = new Dictionary<Type, TypeConverter>();

        private TypeConverter Converter(Type type)
        {
            TypeConverter converter;
            lock (converters)
            {
                if (converters.TryGetValue(type, out converter))
                    return converter;
                // The attribute is also searched on base classes, because inherit is true.
                // BuildManager.GetType throws when the named converter type cannot be resolved.
                var tc = type.GetCustomAttributes(typeof(TypeConverterAttribute), true).FirstOrDefault() as TypeConverterAttribute;

                if (tc != null)
                {
                    converter = System.Activator.CreateInstance(System.Web.Compilation.BuildManager.GetType(tc.ConverterTypeName, true)) as TypeConverter;
                    converters[type] = converter;
                }
            }
            return converter;
        }

        public override bool CanConvert(Type type)
        {
            // Returning true for every type sends all query-string parameters through this class.
            return true;
        }

        public override object ConvertStringToValue(string parameter, Type parameterType)
        {
            var c = Converter(parameterType);

            if (c != null)
                return c.ConvertFromString(parameter);

            // For example, a missing int parameter becomes 0 and a missing class-typed parameter
            // becomes null.
            if (parameter == null)
                return parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;

            return JsonConvert.DeserializeObject(parameter, parameterType);
        }

        public override string ConvertValueToString(object parameter, Type parameterType)
        {
            var c = Converter(parameterType);

            if (c != null)
                return c.ConvertToString(parameter);

            return JsonConvert.SerializeObject(parameter);
        }
    }
}
