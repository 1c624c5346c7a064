using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    ///     Contract for provider credential hand-off (EnterpriseServer → ControlPanel):
    ///     - reads render a secret as <see cref="SecretMask.Value" /> for any non-empty value;
    ///     - an incoming secret equal to that mask means "keep the value already stored", resolved server-side, and is never persisted as a literal;
    ///     - an empty incoming secret keeps the stored value only when its <c>{Name}UseExisting</c> flag is set.
    /// </summary>
    public static class SecretFields
    {
        /// <summary>
        /// Member lookup by reflection runs once per type; later calls reuse the cached array.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Field[]> Cache = new ConcurrentDictionary<Type, Field[]>();

        // Secrets are recognised by either marker: the providers' attribute and this assembly's own.
        public static readonly IReadOnlyList<Type> AttributeTypes = new[]
        {
            typeof(TalleRex.Providers.Base.Common.SecretFieldAttribute),
            typeof(SecretFieldAttribute)
        };

        /// <summary>
        ///     Resolves <paramref name="incoming" /> against <paramref name="stored" />: every masked secret, and every empty
        ///     secret whose <c>{Name}UseExisting</c> flag is set, adopts the stored value. Non-secret fields are left exactly
        ///     as the caller sent them.
        /// </summary>
        public static T KeepExisting<T>(T incoming, T stored) where T : class
        {
            return KeepExisting(incoming, () => stored);
        }

        /// <summary>
        ///     Like <see cref="KeepExisting{T}(T,T)" /> but the stored value is supplied lazily, invoked only when there is
        ///     something to resolve.
        /// </summary>
        public static T KeepExisting<T>(T incoming, Func<T> loadStored) where T : class
        {
            if (incoming == null)
            {
                return null;
            }

            var fields = Fields(typeof(T));
            // The stored object is loaded only if at least one field wants it, so a plain save
            // skips the load.
            var keepsAny = fields.Any(f => Keeps(f, incoming));
            var stored = keepsAny ? loadStored() : null;

            foreach (var field in fields)
            {
                if (Keeps(field, incoming))
                {
                    // A missing stored object sets the secret to null instead of keeping the mask.
                    field.Set(incoming, stored == null ? null : field.Get(stored));
                }

                // The opt-in flag is consumed here.
                field.UseExisting?.SetValue(incoming, false);
            }

            return incoming;
        }

        /// <summary>
        ///     True when <paramref name="incoming" /> asks for the already-stored secrets — either through the mask or
        ///     through an empty value with the <c>{Name}UseExisting</c> flag set.
        /// </summary>
        public static bool WantsExisting<T>(T incoming) where T : class
        {
            return incoming != null && Fields(typeof(T)).Any(f => Keeps(f, incoming));
        }

        /// <summary>
        ///     Like <see cref="WantsExisting{T}" /> but for a SINGLE secret, named by <paramref name="memberName" />.
        /// </summary>
        public static bool Keeps<T>(T incoming, string memberName) where T : class
        {
            return incoming != null && Fields(typeof(T)).Any(f => f.Name == memberName && Keeps(f, incoming));
        }

        private static bool Keeps(Field field, object incoming)
        {
            var current = field.Get(incoming);
            var blank = current == null ||
                        current is string s && s.Length == 0 ||
                        current is byte[] b && b.Length == 0;
            
            // The flag counts only for a blank value; the mask alone always means keep.
            return blank && field.UseExisting != null && (bool) field.UseExisting.GetValue(incoming) ||
                   SecretMask.IsMask(current as string);
        }

        /// <summary>
        ///     Resolves the opt-in flag property for a secret, or null if the type doesn't declare one.
        /// </summary>
        public static PropertyInfo UseExistingProperty(Type type, string memberName)
        {
            // Only a public, readable and writable bool property qualifies as the flag; anything
            // else gives null.
            var property = type.GetProperty(TalleRex.Providers.Base.Common.SecretFieldAttribute.UseExistingName(memberName),
                BindingFlags.Public | BindingFlags.Instance);

            return property != null && property.PropertyType == typeof(bool) &&
                   property.CanRead && property.CanWrite
                ? property
                : null;
        }

        private static Field[] Fields(Type type)
        {
            return Cache.GetOrAdd(type, t =>
            {
                // Indexers and read-only members are skipped because Get and Set must both work
                // with no extra arguments.
                var props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSecretField(p))
                    .Select(p => new Field(p.Name, p.GetValue, p.SetValue, UseExistingProperty(t, p.Name)));
                // Readonly fields are skipped since they cannot be set back.
                var fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public)
                    .Where(f => !f.IsInitOnly && IsSecretField(f))
                    .Select(f => new Field(f.Name, f.GetValue, f.SetValue, UseExistingProperty(t, f.Name)));
                return props.Concat(fields).ToArray();
            });
        }

        /// <summary>
        ///     True when the member carries one of the provider secret markers. Provider projects use their own attribute
        ///     type (TalleRex.Providers.Base.Common.SecretFieldAttribute), so the wrapper's value-resolution contract
        ///     discovers them through this check rather than through a hard-coded name list.
        /// </summary>
        public static bool IsSecretField(MemberInfo member)
        {
            return member != null && AttributeTypes.Any(t => Attribute.IsDefined(member, t));
        }

        public static bool IsSecretField(ICustomAttributeProvider member)
        {
            // Non-member providers are checked with inherited attributes included.
            return member is MemberInfo memberInfo
                ? IsSecretField(memberInfo)
                : member != null && AttributeTypes.Any(t => member.IsDefined(t, true));
        }

        private sealed class Field
        {
            public Field(string name, Func<object, object> get, Action<object, object> set, PropertyInfo useExisting)
            {
                Name = name;
                Get = get;
                Set = set;
                UseExisting = useExisting;
            }

            public string Name { get; }
            public Func<object, object> Get { get; }
            public Action<object, object> Set { get; }
            public PropertyInfo UseExisting { get; }
        }
    }
}
