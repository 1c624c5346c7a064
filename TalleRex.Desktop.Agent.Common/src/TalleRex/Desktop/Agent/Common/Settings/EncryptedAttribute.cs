using System;

namespace TalleRex.Desktop.Agent.Common.Settings
{
    /// <summary>
    /// The setting's value is stored encrypted (CryptoService) and decrypted on read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EncryptedAttribute : Attribute
    {
    }
}
