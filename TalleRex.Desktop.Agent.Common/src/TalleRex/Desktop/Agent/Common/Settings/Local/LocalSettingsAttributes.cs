using System;
using Microsoft.Win32;
using Newtonsoft.Json;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Settings.Local
{
    /// <summary>
    /// The setting is kept on the device only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalOnlyAttribute : Attribute
    {
    }

    /// <summary>
    /// The setting is read from the device and written both to the device and to Azure.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalAndAzureAttribute : Attribute
    {
    }

    /// <summary>
    /// The setting is one registry value. Type and RegistryValueKind name how a non-string value is
    /// written; without them the value is a plain string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalSettingsRegistryMapAttribute : Attribute, ILocalSettingsMapAttribute
    {
        public RegistryRoot Root { get; set; }
        public string Path { get; set; }
        public string Key { get; set; }
        public Type Type { get; set; } = typeof(string);
        public RegistryValueKind RegistryValueKind { get; set; } = RegistryValueKind.String;

        public string Get(bool encrypted)
        {
            object value = Root == RegistryRoot.CurrentUser
                ? RegistryService.Inst.GetHkcuKey(Path, Key)
                : RegistryService.Inst.GetHklmKey(Path, Key);
            if (value == null)
                return null;

            string text = value is string[] list ? JsonConvert.SerializeObject(list) : Convert.ToString(value);
            return encrypted ? CryptoService.Inst.Decrypt(text) : text;
        }

        public void Set(string value, bool encrypted)
        {
            if (value == null)
            {
                if (Root == RegistryRoot.CurrentUser)
                    RegistryService.Inst.DeleteHkcuKey(Path, Key);
                else
                    RegistryService.Inst.DeleteHklmKey(Path, Key);
                return;
            }

            object stored = encrypted ? CryptoService.Inst.Encrypt(value) : value;
            if (!encrypted && Type == typeof(string[]))
                stored = value.TrimStart().StartsWith("[") ? JsonConvert.DeserializeObject<string[]>(value) : new[] { value };
            else if (!encrypted && Type == typeof(long))
                stored = RegistryValueKind == RegistryValueKind.DWord ? (object)(int)long.Parse(value) : long.Parse(value);

            var kind = encrypted ? RegistryValueKind.String : RegistryValueKind;
            if (Root == RegistryRoot.CurrentUser)
                RegistryService.Inst.SetHkcuKey(Path, Key, stored, kind);
            else
                RegistryService.Inst.SetHklmKey(Path, Key, stored, kind);
        }
    }

    /// <summary>
    /// The setting is one entry of the credential store (a CredentialModel serialized as JSON).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalSettingsCredentialMapAttribute : Attribute, ILocalSettingsMapAttribute
    {
        public CredentialTypeModel Type { get; set; }
        public string Target { get; set; }

        public string Get(bool encrypted)
        {
            var credential = CredentialService.Inst.Get(Target, Type);
            if (credential == null)
                return null;
            if (encrypted)
                credential.Password = CryptoService.Inst.Decrypt(credential.Password);
            return JsonConvert.SerializeObject(credential);
        }

        public void Set(string value, bool encrypted)
        {
            var credential = value == null ? null : JsonConvert.DeserializeObject<CredentialModel>(value);
            if (credential == null)
            {
                CredentialService.Inst.Delete(Target, Type);
                return;
            }
            if (encrypted)
                credential.Password = CryptoService.Inst.Encrypt(credential.Password);
            CredentialService.Inst.Save(Target, Type, credential);
        }
    }
}
