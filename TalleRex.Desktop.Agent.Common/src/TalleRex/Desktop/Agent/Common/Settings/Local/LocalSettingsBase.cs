using TalleRex.Desktop.Agent.Common.Settings;
using System;
using System.Linq;
using System.Reflection;

namespace TalleRex.Desktop.Agent.Common.Settings.Local
{
    /// <summary>
    /// Settings kept on this device: each key's map attribute names where its value lives, and its
    /// Encrypted attribute whether the value is stored encrypted. A key without a map holds nothing.
    /// </summary>
    public abstract class LocalSettingsBase<T> : ISettings<T> where T : struct, IConvertible
    {
        public string this[T key]
        {
            get
            {
                var map = GetAttribute<ILocalSettingsMapAttribute>(key);
                return map?.Get(IsEncrypted(key));
            }
            set
            {
                var map = GetAttribute<ILocalSettingsMapAttribute>(key);
                map?.Set(value, IsEncrypted(key));
            }
        }

        public virtual bool Enabled => true;

        internal static TAttr GetAttribute<TAttr>(T key) where TAttr : class
        {
            return typeof(T).GetMember(key.ToString()).FirstOrDefault()?
                .GetCustomAttributes(false).OfType<TAttr>().FirstOrDefault();
        }

        private static bool IsEncrypted(T key)
        {
            return GetAttribute<EncryptedAttribute>(key) != null;
        }
    }
}
