using System;

namespace TalleRex.Desktop.Agent.Common
{
    /// <summary>
    /// One lazily created instance per type; the types keep their constructors private, so the
    /// instance is made through reflection. Each singleton gets a logger named after its type.
    /// </summary>
    public abstract class Singleton<T> where T : class
    {
        private static readonly Lazy<T> _inst = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Inst => _inst.Value;

        protected Log Log => Common.Log.ForType(typeof(T));
    }
}
