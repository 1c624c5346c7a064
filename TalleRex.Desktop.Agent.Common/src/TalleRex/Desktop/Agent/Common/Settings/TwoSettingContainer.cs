using System;
using TalleRex.Desktop.Agent.Common.Settings.Local;

namespace TalleRex.Desktop.Agent.Common.Settings
{
    /// <summary>
    /// Joins the device store and the Azure store. LocalOnly keys use the device store alone;
    /// LocalAndAzure keys are read from the device and written to both; other keys use Azure while
    /// it is enabled and the device store otherwise.
    /// </summary>
    public class TwoSettingContainer<T> : ISettings<T> where T : struct, IConvertible
    {
        private readonly ISettings<T> _local;
        private readonly ISettings<T> _azure;

        public TwoSettingContainer(ISettings<T> local, ISettings<T> azure)
        {
            _local = local;
            _azure = azure;
        }

        public string this[T key]
        {
            get
            {
                if (IsLocalOnly(key) || IsLocalAndAzure(key) || !_azure.Enabled)
                    return _local[key];
                return _azure[key];
            }
            set
            {
                if (IsLocalOnly(key) || IsLocalAndAzure(key) || !_azure.Enabled)
                    _local[key] = value;
                if (!IsLocalOnly(key) && _azure.Enabled)
                    _azure[key] = value;
            }
        }

        public bool Enabled => _local.Enabled || _azure.Enabled;

        private static bool IsLocalOnly(T key) => LocalSettingsBase<T>.GetAttribute<LocalOnlyAttribute>(key) != null;

        private static bool IsLocalAndAzure(T key) => LocalSettingsBase<T>.GetAttribute<LocalAndAzureAttribute>(key) != null;
    }
}
