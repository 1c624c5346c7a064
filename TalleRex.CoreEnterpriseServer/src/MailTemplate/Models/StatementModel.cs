/*
 * Uses reflection to build a tree of StatementAttribute descriptors for a model type's public
 * properties. Each descriptor records a kind (date, string, boolean, collection, object or
 * number), the property name, a spaced display name, an optional value, nested items and any logic
 * attributes. The results for each type are cached per instance under the type's full name, and
 * the cache entry is added before the properties are walked. A type that refers to itself,
 * directly or through nested types, therefore gets back the list still being built instead of
 * recursing without end. UsersLogInfoLetter and WebDevLoginMessage are models that inherit this
 * behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalleRex.CoreTemplates.Services;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class StatementModel
    {
        /// <summary>
        /// A later lookup for a type already cached returns the first list, including any
        /// PropertyValue captured then, whatever model is passed.
        /// </summary>
        private Dictionary<string, IEnumerable<StatementAttribute>> _statementCollection = new Dictionary<string, IEnumerable<StatementAttribute>>();
        /// <summary>
        /// Type.GetProperties also returns public static properties, so these DateTime members
        /// would otherwise appear when a DateTime property is expanded.
        /// </summary>
        private Dictionary<string, IEnumerable<string>> _ignoreProperies = new Dictionary<string, IEnumerable<string>>() {
            { typeof(System.DateTime).FullName, new List<string> {"UtcNow", "Now", "Today" } }
        };

        bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.Equals(typeof(string));
        }

        bool IsCollection(Type type)
        {
            // string implements IEnumerable and counts as a collection here, which is why
            // GetStatementType tests for string before it tests for collections.
            return type.IsArray || type.GetInterface("IEnumerable") != null || type.GetInterface("ICollection") != null;
        }

        /// <summary>
        /// The order of the tests decides the kind. For example, int gives "number" and
        /// List&lt;T&gt; gives "collection". decimal, enums and int? are not primitive, so they
        /// fall through to "object".
        /// </summary>
        string GetStatementType(Type propertyType)
        {
            if (propertyType == typeof(System.DateTime) || propertyType == typeof(System.DateTimeOffset))
                return "date";
            else if (propertyType == typeof(string))
                return "string";
            else if (propertyType == typeof(bool))
                return "boolean";
            else if (IsCollection(propertyType))
                return "collection";
            else if (!IsSimple(propertyType))
                return "object";
            else
                return "number";
        }

        StatementAttribute GetStatement(PropertyInfo prop, IEnumerable<object> attrs, object model)
        {
            // When a StatementAttribute is found, its empty fields are filled in directly on that
            // attribute object.
            StatementAttribute attr =
                attrs.Select(x => x as StatementAttribute)
                    .Where(x => x != null)
                    .FirstOrDefault();

            if (attr == null)
                attr = new StatementAttribute();

            if (string.IsNullOrEmpty(attr.Type))
                attr.Type = GetStatementType(prop.PropertyType);

            if (string.IsNullOrEmpty(attr.PropertyName))
                attr.PropertyName = prop.Name;

            // Puts a space before each capital letter, so "UserPrincipalName" becomes "User
            // Principal Name" and "IP" becomes "I P".
            if (string.IsNullOrEmpty(attr.DisplayName))
                attr.DisplayName = System.Text.RegularExpressions.Regex.Replace(prop.Name, "([A-Z])", " $1").Trim();

            if (model != null)
                attr.PropertyValue = prop.GetValue(model);

            // Arrays expand their element type, generic collections expand their first generic
            // argument, and any other type that is not simple expands itself. Nested items are
            // built with a null model, so they carry no values. DateTime is not simple here, so it
            // expands too.
            if (!IsSimple(prop.PropertyType))
            {
                if (prop.PropertyType.IsArray)
                {
                    attr.Items = GetStatements(prop.PropertyType.GetElementType()).ToList();
                }
                else if (prop.PropertyType.IsGenericType && IsCollection(prop.PropertyType))
                {
                    var ptype = prop.PropertyType.GenericTypeArguments.First();
                    attr.Items = GetStatements(ptype).ToList();
                }
                else
                {
                    attr.Items = GetStatements(prop.PropertyType).ToList();
                }
            }

            attr.PropertyType = prop.PropertyType;

            var logics = attrs.Select(x => x as StatementLogicAttribute)
                 .Where(x => x != null)
                 .ToList();

            foreach (var logic in logics)
            {
                attr.Logics.Add(logic);
            }

            return attr;
        }

        private IEnumerable<StatementAttribute> GetStatements(Type type, object model)
        {
            if (_statementCollection.ContainsKey(type.FullName))
                return _statementCollection[type.FullName];

            var statements = new List<StatementAttribute>();
            // The list is registered before the loop so that recursive calls for the same type
            // find it.
            _statementCollection.Add(type.FullName, statements);

            foreach (PropertyInfo prop in type.GetProperties())
            {
                if (_ignoreProperies.ContainsKey(type.FullName) && _ignoreProperies[type.FullName].Contains(prop.Name))
                    continue;

                var attrs = prop.GetCustomAttributes(true);

                if (attrs.Any(attr => attr is IgnoreStatementAttribute))
                    continue;

                // A property named "Hashtable" becomes one statement per key of a freshly
                // constructed instance's table. Each statement's kind comes from the runtime type
                // of the key's value. This path needs a parameterless constructor and string keys.
                if (prop.Name == typeof(Hashtable).Name)
                {
                    var obj = Activator.CreateInstance(type);
                    var ht = (Hashtable)prop.GetValue(obj);
                    foreach (var key in ht.Keys)
                    {
                        var attr = new StatementAttribute();
                        attr.PropertyName = (string)key;
                        attr.Type = GetStatementType(ht[key].GetType());
                        attr.DisplayName = System.Text.RegularExpressions.Regex.Replace((string)key, "([A-Z])", " $1").Trim();

                        statements.Add(attr);
                    }
                }
                else
                {
                    var attr = GetStatement(prop, attrs, model);
                    statements.Add(attr);
                }
            }
            return statements;
        }

        /// <summary>
        /// model must not be null, because its runtime type selects the statements and it supplies
        /// the values.
        /// </summary>
        public IEnumerable<StatementAttribute> GetStatements(object model)
        {
            return GetStatements(model.GetType(), model);
        }

        public IEnumerable<StatementAttribute> GetStatements(Type type)
        {
            return GetStatements(type, null);
        }

    }

    public class UsersLogInfoLetter : StatementModel
    {
        public UsersLogInfoLetter()
        {
            // Starting with an empty list means UsersLogInfo is not null unless a caller sets it
            // to null.
            UsersLogInfo = new List<UserLogInfo>();
        }

        public string Result { get; set; }
        public UserInfo Customer { get; set; }
        [ForeachStatement(Variable = "Record")]
        public List<UserLogInfo> UsersLogInfo { get; set; }

        public class UserLogInfo
        {
            public string UserPrincipalName { get; set; }
            public string Text { get; set; }
        }
    }

    public class WebDevLoginMessage : StatementModel
    {
        public string IP { get; set; }
        public string Whois { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// Leaves User out of the generated statements.
        /// </summary>
        [IgnoreStatement]
        public UserInfo User{ get; set; }
    }
}
