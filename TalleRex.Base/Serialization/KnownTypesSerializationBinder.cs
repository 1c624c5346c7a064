using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalleRex.Base.Serialization
{
    /// <summary>
    /// Names types in "$type" by full name only, so either side resolves them whatever its assembly
    /// versions, and resolves on reading only the project's own types (from assemblies named
    /// TalleRex*) and arrays of them; any other name is refused, so a body cannot make the
    /// server create an arbitrary type.
    /// </summary>
    public class KnownTypesSerializationBinder : ISerializationBinder
    {
        private const string KnownAssemblyPrefix = "TalleRex";

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.FullName;
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            var isArray = typeName.EndsWith("[]", StringComparison.Ordinal);
            var elementName = isArray ? typeName.Substring(0, typeName.Length - 2) : typeName;

            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name.StartsWith(KnownAssemblyPrefix, StringComparison.Ordinal))
                .Select(a => a.GetType(elementName, false))
                .FirstOrDefault(t => t != null);
            if (type == null)
                throw new JsonSerializationException($"Type '{typeName}' is not a known type.");
            return isArray ? type.MakeArrayType() : type;
        }
    }
}
