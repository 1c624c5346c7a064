namespace TalleRex.EnterpriseServer.Code.Cryptography;

/// <summary>
/// CryptoController handles encrypt and decrypt operations.
/// </summary>
public interface ICryptoController
{

    /// <summary>
    /// Checks if SQL encryption from legacy platform has been converted/migrated to new one.
    /// </summary>
    /// <returns>True if encryption is converted otherwise false.</returns>
    bool IsSQLEncryptionConverted();

    /// <summary>
    /// Encrypts data.
    /// </summary>
    /// <param name="str">String to encrypt.</param>
    /// <returns>Returns encrypted string.</returns>
    string Encrypt(string str);

    /// <summary>
    /// Decrypt data.
    /// </summary>
    /// <param name="str">String to decrypt.</param>
    /// <returns>Decrypted string.</returns>
    string Decrypt(string str);

    /// <summary>
    /// Encrypts large data.
    /// </summary>
    /// <param name="str">String to encrypt</param>
    /// <returns>Returns encrypted string.</returns>
    string EncryptBigData(string str);

    /// <summary>
    /// Decrypts large data.
    /// </summary>
    /// <param name="str">String to decrypt.</param>
    /// <returns>Decrypted string.</returns>
    string DecryptBigData(string str);

    /// <summary>
    /// Decrypts large binary data.
    /// </summary>
    /// <param name="binary">Binary data from database</param>
    /// <returns>Returns decrypted string.</returns>
    string DecryptBigBinary(byte[] binary);
}
