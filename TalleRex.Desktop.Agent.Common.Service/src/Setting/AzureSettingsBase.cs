/*
 * Reads and writes enum-keyed settings as Azure IoT device twin properties, with each subclass
 * choosing the property name. Values of keys marked [Encrypted] are decrypted on read and
 * encrypted before write, so the twin stores them encrypted.
 */
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Service.Services;
namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    public abstract class AzureSettingsBase<T>: ISettings<T> where T : struct, System.IConvertible
    {
        protected abstract string GetReportedPropertyName(T key);

        public virtual string this[T key]
        {
            get
            {
                var value = AzureIoTService.Inst.GetReportedProperty(GetReportedPropertyName(key));
                if (IsEncrypted(key)) 
                {
                    value = CryptoService.Inst.Decrypt(value);
                }

                return value;
            }
            set
            {
                if (IsEncrypted(key))
                {
                    value = CryptoService.Inst.Encrypt(value);
                }

                // Each write sends a one-entry dictionary, so one property is updated per call.
                AzureIoTService.Inst.UpdateDeviceTwin(
                    new Dictionary<string, string>
                    {
                        [GetReportedPropertyName(key)] = value
                    });
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return AzureIoTService.Inst.IsIoTEnabled();
            }
        }

        private static bool IsEncrypted(T key)
        {
            // Looks up the enum member by its name; a value not defined in T has no member, so
            // First throws.
            return typeof(T).GetMember(key.ToString()).First().GetCustomAttribute<EncryptedAttribute>() != null;
        }
    }
}
