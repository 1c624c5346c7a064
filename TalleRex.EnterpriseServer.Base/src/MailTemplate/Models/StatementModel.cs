/*
 * Uses reflection to describe each property a mail model exposes to templates: its template name,
 * display name, type label and value. For objects and collections it also adds the same
 * description of the nested type. Passing an instance fills values for top-level properties only,
 * and passing a type fills none. Results are cached per type name on the instance, so a second
 * call on the same object returns the first call's statements and values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class StatementModel
    {
        /// <summary>
        /// DateTime is not simple, so its properties are expanded. Type.GetProperties() returns
        /// public static properties as well as instance ones, so without this list UtcNow, Now and
        /// Today would appear too.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<string>> _ignoreProperies = new()
        {
            {
                typeof(DateTime).FullName, [
                    "UtcNow",
                    "Now",
                    "Today"
                ]
            }
        };

        private readonly Dictionary<string, IEnumerable<StatementAttribute>> _statementCollection = new();

        private bool IsSimple(Type type)
        {
            // Only primitives and string count as simple. Decimal, DateTime, enums and nullable
            // types are not simple, so they get nested items.
            return type.IsPrimitive || type.Equals(typeof(string));
        }

        private bool IsCollection(Type type)
        {
            // Interfaces are matched by name. Any type that implements the non-generic IEnumerable
            // counts, string included, which is why GetStatementType tests string before
            // collection.
            return type.IsArray || (null != type.GetInterface("IEnumerable")) ||
                   (null != type.GetInterface("ICollection"));
        }

        private string GetStatementType(Type propertyType)
        {
            // The first match wins. Int and double fall through to "number", while decimal, enums
            // and nullable values are not simple and come out as "object".
            if (propertyType == typeof(DateTime) || propertyType == typeof(DateTimeOffset))
                return "date";
            if (propertyType == typeof(string))
                return "string";
            if (propertyType == typeof(bool))
                return "boolean";
            if (IsCollection(propertyType))
                return "collection";
            if (!IsSimple(propertyType))
                return "object";
            return "number";
        }

        private StatementAttribute GetStatement(PropertyInfo prop, object[] attrs, object model)
        {
            // A StatementAttribute on the property supplies whatever values it sets, and the steps
            // below fill a blank Type, PropertyName or DisplayName from the property itself.
            var statement =
                attrs.Select(x => x as StatementAttribute)
                    .FirstOrDefault(x => x != null); //search for StatementAttribute in attributes
            if (statement == null) statement = new StatementAttribute();

            if (string.IsNullOrEmpty(statement.Type))
                statement.Type = GetStatementType(prop.PropertyType);

            if (string.IsNullOrEmpty(statement.PropertyName))
                statement.PropertyName = prop.Name;

            // A space is inserted before each capital, and then the ends are trimmed.
            // "ReasonForElevation" becomes "Reason For Elevation", and "IP" becomes "I P".
            if (string.IsNullOrEmpty(statement.DisplayName))
                statement.DisplayName = Regex.Replace(prop.Name, "([A-Z])", " $1").Trim();

            if (model != null)
                statement.PropertyValue = prop.GetValue(model);

            // Nested items are built through GetStatements(Type), so they carry no values and come
            // from the per-type cache.
            if (!IsSimple(prop.PropertyType))
            {
                // For arrays and generic collections the element type is listed, so T[] and List<T>
                // show T's fields.
                if (prop.PropertyType.IsArray)
                    statement.Items = GetStatements(prop.PropertyType.GetElementType()).ToList();
                else if (prop.PropertyType.IsGenericType && IsCollection(prop.PropertyType))
                    statement.Items = GetStatements(prop.PropertyType.GenericTypeArguments.First()).ToList();
                else
                    statement.Items = GetStatements(prop.PropertyType).ToList();
            }

            statement.PropertyType = prop.PropertyType;

            foreach (var x in attrs.Select(x => x as StatementLogicAttribute).Where(x => x != null).ToList())
                statement.Logics.Add(x);

            return statement;
        }

        private IEnumerable<StatementAttribute> GetStatements(Type type, object model)
        {
            // The empty list is cached before it is filled. A type that refers back to itself
            // therefore gets the partly built list instead of recursing without end.
            if (_statementCollection.ContainsKey(type.FullName)) return _statementCollection[type.FullName];
            var result = new List<StatementAttribute>();
            _statementCollection.Add(type.FullName, result);

            foreach (var prop in type.GetProperties())
            {
                if (_ignoreProperies.ContainsKey(type.FullName) && _ignoreProperies[type.FullName].Contains(prop.Name))
                    continue;

                var attrs = prop.GetCustomAttributes(true);

                if (attrs.Any(attr => attr is IgnoreStatementAttribute))
                    continue;

                // A Hashtable property (e.g. PackageSummaryLetter's "Items") is listed by its keys
                // rather than as itself. To read the keys, the declaring type must have a
                // parameterless constructor and a non-null Hashtable.
                if (prop.PropertyType == typeof(Hashtable))
                {
                    // Keys come from a newly constructed instance, not from the model. Only keys
                    // present after construction are listed, the entries get no value, and each
                    // value must be non-null for GetType to give a type label.
                    var modelInstance = Activator.CreateInstance(type);
                    var hashtable = (Hashtable)prop.GetValue(modelInstance);
                    foreach (string key in hashtable.Keys)
                        result.Add(new StatementAttribute
                        {
                            PropertyName = key,
                            Type = GetStatementType(hashtable[key].GetType()),
                            DisplayName = Regex.Replace(key, "([A-Z])", " $1").Trim()
                        });
                }
                else
                {
                    var statement = GetStatement(prop, attrs, model);
                    result.Add(statement);
                }
            }

            return result;
        }

        public IEnumerable<StatementAttribute> GetStatements(object model)
        {
            // A null model throws when GetType is called on it.
            return GetStatements(model.GetType(), model);
        }

        public IEnumerable<StatementAttribute> GetStatements(Type type)
        {
            return GetStatements(type, null);
        }
    }
}
