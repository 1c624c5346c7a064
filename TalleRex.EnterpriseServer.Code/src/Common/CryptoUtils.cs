/*
 * Collects the server's hashing and secret-storage routines. Passwords and tokens are hashed with
 * Argon2i through libsodium. A candidate is checked by re-hashing it with the stored salt and
 * length, and the verdicts are cached in the supplied IMemoryCache. Stored secrets pass through an
 * ICryptoController only once it reports SQL encryption converted. GetStoredSecretState tells
 * plaintext rows apart from encrypted or unreadable ones, which lets TryEncryptPlainStored seal
 * plaintext on its next save. Agent values use AES with a PBKDF2-derived key, and HashSecret keeps
 * a self-describing PBKDF2 format.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.Security;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Sodium;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.Common;

public class CryptoUtils
{
    /// <summary>
    /// Used only by HashSecret and VerifyAndCheckRehash. Raising DefaultIterations makes hashes
    /// stored with fewer iterations report needsRehash on their next successful check.
    /// </summary>
    private const int SaltSize = 16;
    private const int HashSize = 32;
    private const int DefaultIterations = 100000;
    private const string VersionPrefix = "$v1$";

    /// <summary>
    /// Hashes the password with a fresh Argon2 salt to hashLength bytes and returns both values
    /// base64-encoded. The salt is turned into a string with ASCII, and VerifyPassword repeats
    /// exactly that conversion, so the two must change together. VerifyPassword reads the length
    /// from the stored hash, so any hashLength stays verifiable.
    /// </summary>
    public static UserPassword CreatePasswordHash(string password, int hashLength)
    {
        try
        {
            var saltBytes = PasswordHash.ArgonGenerateSalt();

            byte[] passwordBytes;

            passwordBytes = PasswordHash.ArgonHashBinary(
                    password,
                    Encoding.ASCII.GetString(saltBytes),
                    PasswordHash.StrengthArgon.Medium,
                    hashLength,
                    PasswordHash.ArgonAlgorithm.Argon_2I13);

            return new UserPassword
            {
                PasswordHash = Convert.ToBase64String(passwordBytes),
                Salt = Convert.ToBase64String(saltBytes),
            };
        }
        catch (TypeInitializationException exception)
        {
            // If type initialization failed because the native library could not be loaded or had
            // the wrong bitness, the error is rewrapped with setup guidance. Any other cause is
            // rethrown unchanged.
            if (exception.InnerException is DllNotFoundException)
            {
                throw new Exception("Can not load libsodium.dll or libsodium-64.dll. Please make sure you are installed Visual C++ Redistributable for Visual Studio 2015 on the Enterprise Server.", exception);
            }

            if (exception.InnerException is BadImageFormatException)
            {
                throw new Exception("Can not load libsodium.dll or libsodium-64.dll. Please try to change the Enable 32-bit Applications property of App Pool of Enterprise Server, Portal and Server websites. And issreset.", exception);
            }

            throw;
        }
    }

    /// <summary>
    /// Unsalted SHA-512 in base64. VerifyCode recomputes exactly this form and compares it in
    /// constant time.
    /// </summary>
    public static string CreateCodeHash(string code) => Convert.ToBase64String(global::System.Security.Cryptography.SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(code)));

    public static bool VerifyPassword(string? password, UserInfoInternal user, IMemoryCache memoryCache) => VerifyPassword(password, user.Password!, user.Salt, memoryCache);

    /// <summary>
    /// Rejects the token when its expiry, hash or salt is missing or the token has expired;
    /// otherwise it checks the token like a password. On success, a per-user DebounceDispatcher
    /// held in the cache extends the expiry by AuthConsts.TokenExpirationTime, so
    /// updateExpirationDateAction runs about once every five minutes at most rather than on every
    /// request.
    /// </summary>
    public static bool VerifyAuthToken(string password, UsersEntity user, IMemoryCache memoryCache, Action<int, DateTime> updateExpirationDateAction)
    {
        if (user.AuthTokenExpirationDate is null ||
            string.IsNullOrEmpty(user.AuthToken) ||
            string.IsNullOrEmpty(user.AuthTokenSalt) ||
            user.AuthTokenExpirationDate < DateTime.UtcNow)
        {
            return false;
        }

        var result = VerifyPassword(password, user.AuthToken, user.AuthTokenSalt, memoryCache);

        if (result)
        {
            // The dispatcher entry slides with the token lifetime, so its throttle state survives
            // between requests for as long as the user keeps using the token.
            memoryCache.GetOrCreate(
                key: $"AuthTokenExpirationDate_Trottler_{user.UserID}",
                factory: entry =>
                {
                    entry.SlidingExpiration = AuthConsts.TokenExpirationTime;
                    return new DebounceDispatcher();
                }
                )!.Throttle((int)TimeSpan.FromMinutes(5).TotalMilliseconds, () => updateExpirationDateAction(user.UserID, DateTime.UtcNow + AuthConsts.TokenExpirationTime));
        }

        return result;
    }

    /// <summary>
    /// Applies the same gate as VerifyAuthToken, but a successful check does not extend the expiry.
    /// </summary>
    public static bool VerifyExternalToken(string? password, UsersEntity user, IMemoryCache memoryCache)
    {
        if (user.ExternalTokenExpirationDate is null ||
            string.IsNullOrEmpty(user.ExternalToken) ||
            string.IsNullOrEmpty(user.ExternalTokenSalt) ||
            user.ExternalTokenExpirationDate < DateTime.UtcNow)
        {
            return false;
        }

        return VerifyPassword(password, user.ExternalToken, user.ExternalTokenSalt, memoryCache);
    }

    /// <summary>
    /// Verifies a password against its stored base64 Argon2 hash and salt. Rows without
    /// a salt fall back to the legacy comparison.
    /// </summary>
    public static bool VerifyPassword(string? password, string dbPassword, string dbSalt, IMemoryCache memoryCache)
    {
        // With no salt, the candidate matches if it equals the stored value or the base64 SHA-1 of
        // the stored value. The non-short-circuiting | runs both comparisons every time.
        if (string.IsNullOrEmpty(dbSalt))
        {
            return ConstantTime.AreEqual(SHA1(dbPassword), password) |
                   ConstantTime.AreEqual(dbPassword, password);
        }

        // Verdicts are cached per pair of stored hash and candidate for the token lifetime,
        // failures as well as successes, so repeated checks skip the Argon2 work.
        var cacheKey = dbPassword + "->" + password;

        if (memoryCache.TryGetValue(cacheKey, out bool cacheValue))
        {
            return cacheValue;
        }

        try
        {
            var saltBytes = Convert.FromBase64String(dbSalt);
            var dbPasswordBytes = Convert.FromBase64String(dbPassword);

            // The output length is taken from the stored hash, so a 32-byte stored hash gives a
            // 32-byte candidate for FixedTimeEquals to compare.
            var passwordBytes = PasswordHash.ArgonHashBinary(
                password!,
                Encoding.ASCII.GetString(saltBytes),
                PasswordHash.StrengthArgon.Medium,
                dbPasswordBytes.Length,
                PasswordHash.ArgonAlgorithm.Argon_2I13);

            var ok = CryptographicOperations.FixedTimeEquals(passwordBytes, dbPasswordBytes);

            memoryCache.Set(cacheKey, ok, new MemoryCacheEntryOptions
            {
                SlidingExpiration = AuthConsts.TokenExpirationTime
            });

            return ok;
        }
        catch (TypeInitializationException exception)
        {
            if (exception.InnerException is DllNotFoundException)
            {
                throw new Exception("Can not load libsodium.dll or libsodium-64.dll. Please make sure you are installed Visual C++ Redistributable for Visual Studio 2015 on the Enterprise Server.", exception);
            }

            if (exception.InnerException is BadImageFormatException)
            {
                throw new Exception("Can not load libsodium.dll or libsodium-64.dll. Please try to change the Enable 32-bit Applications property of App Pool of Enterprise Server, Portal and Server websites. And issreset.", exception);
            }

            throw;
        }
    }

    public static bool VerifyCode(string code, string dbCode) => ConstantTime.AreEqual(Convert.ToBase64String(global::System.Security.Cryptography.SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(code))), dbCode);

    /// <summary>
    /// Encrypts only after the controller reports SQL encryption converted. Null, empty input, and
    /// every value before conversion come back unchanged.
    /// </summary>
    public static string? Encrypt(string? inputText, ICryptoController cryptoController)
    {
        if (string.IsNullOrEmpty(inputText))
        {
            return inputText;
        }

        return cryptoController.IsSQLEncryptionConverted() ? cryptoController.Encrypt(inputText) : inputText;
    }

    /// <summary>
    /// Any exception becomes null, which is how TryDecryptStored tells a failed read apart from a
    /// value that was passed through.
    /// </summary>
    public static string? Decrypt(string? inputText, ICryptoController cryptoController)
    {
        try
        {
            if (string.IsNullOrEmpty(inputText))
            {
                return inputText;
            }

            return cryptoController.IsSQLEncryptionConverted() ? cryptoController.Decrypt(inputText) : inputText;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Whether a stored secret is safe to read now, i.e. decrypts cleanly. Legacy rows
    /// written in plaintext pass through <see cref="Decrypt"/> unchanged, so this is the
    /// gate a secret must clear before it counts as exposed.
    /// </summary>
    public static bool TryDecryptStored(string? stored, ICryptoController cryptoController, out string? plain)
    {
        // Returns true for null or empty input and for any value Decrypt did not fail on,
        // plaintext included. It returns false only when a non-empty value came back as null.
        plain = Decrypt(stored, cryptoController);
        return string.IsNullOrEmpty(stored) || plain is not null;
    }

    /// <summary>
    /// Whether a stored secret is encrypted or still plaintext. <see cref="Decrypt"/> passes
    /// plaintext rows through unchanged, so the result alone cannot say which one it found.
    /// </summary>
    public static StoredSecretState GetStoredSecretState(string? stored, ICryptoController cryptoController)
    {
        if (string.IsNullOrEmpty(stored))
        {
            return StoredSecretState.Empty;
        }

        string? plain;

        try
        {
            // Calls the controller directly rather than through Decrypt, so that a throw is
            // reported as Unreadable instead of becoming null, whatever IsSQLEncryptionConverted
            // says.
            plain = cryptoController.Decrypt(stored);
        }
        catch
        {
            return StoredSecretState.Unreadable;
        }

        if (string.IsNullOrEmpty(plain))
        {
            // An encrypted value never decrypts to "" or NULL, so only a value that never
            // went through the encryptor is plaintext still. A blob that fails to open,
            // including one sealed under a key this host does not hold, must not count as
            // plaintext: the caller decides what clearing it would mean.
            return LooksLikeEncryptedBlob(stored) ? StoredSecretState.Unreadable : StoredSecretState.Plain;
        }

        // A controller that hands back its input unchanged leaves the value Plain. Any other
        // non-empty result means the value had been sealed.
        return plain == stored ? StoredSecretState.Plain : StoredSecretState.Encrypted;
    }

    // A sealed value starts with a 16-byte nonce, followed by a version byte (1 or 2) and
    // three zero bytes; past its fixed 36 bytes the length is a whole number of 16-byte blocks.
    internal static bool LooksLikeEncryptedBlob(string stored)
    {
        const int NonceLength = 16;

        try
        {
            var raw = Convert.FromBase64String(stored);
            // For example, 52 bytes is the minimum (16 nonce, 4 header, 16, 16), and after that
            // every 36 + 16k length passes: 68 passes, but 60 fails the block check. Text that is
            // not base64 throws in FromBase64String and counts as not a blob.
            return raw.Length >= NonceLength + 4 + 16 + NonceLength &&
                   (raw.Length - (NonceLength + 4 + 16)) % NonceLength == 0 &&
                   raw[NonceLength] is 0x01 or 0x02 &&
                   raw[NonceLength + 1] == 0 &&
                   raw[NonceLength + 2] == 0 &&
                   raw[NonceLength + 3] == 0;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Encrypts a secret left behind in plaintext, one row at a time on its next save, so
    /// migration follows traffic instead of needing a database pass under the write lock.
    /// </summary>
    /// <param name="encrypted">The sealed value, or the original when nothing was written.</param>
    /// <returns>True when the row must be persisted.</returns>
    /// <exception cref="InvalidOperationException">
    /// The sealed value does not decrypt back to the original, so it was never written.
    /// </exception>
    public static bool TryEncryptPlainStored(string? stored, ICryptoController cryptoController, out string? encrypted)
    {
        // The output starts as the input, so every false return leaves the caller's value as it
        // was.
        encrypted = stored;

        // There is nothing to migrate while the field is empty or the controller has not switched
        // to encrypted storage.
        if (string.IsNullOrEmpty(stored) || !cryptoController.IsSQLEncryptionConverted())
        {
            return false;
        }

        // Only a row that decrypts to itself is plaintext now. One that does not open is an
        // outage, and sealing it again would bury it under a blob nobody can recover at all.
        if (GetStoredSecretState(stored, cryptoController) is not StoredSecretState.Plain)
        {
            return false;
        }

        var sealed_ = cryptoController.Encrypt(stored);

        // An empty result, or one equal to the input, means nothing was sealed, so nothing is
        // written.
        if (string.IsNullOrEmpty(sealed_) || sealed_ == stored)
        {
            return false;
        }

        // Persisting a value that does not decrypt back to the original would overwrite a
        // readable secret with one nothing can recover.
        string? roundTrip;

        try
        {
            roundTrip = cryptoController.Decrypt(sealed_);
        }
        catch
        {
            roundTrip = null;
        }

        if (roundTrip != stored)
        {
            throw new InvalidOperationException("The encrypted value does not decrypt back to the original; it was not stored.");
        }

        encrypted = sealed_;
        return true;
    }

    /// <summary>
    /// Recovers a stored secret for internal use. A value that decrypts to nothing is
    /// returned unchanged unless it looks like an encrypted blob; one that fails to
    /// decrypt yields null.
    /// </summary>
    public static string? DecryptOrPlain(string? stored, ICryptoController cryptoController)
    {
        // Before conversion nothing is decrypted. After conversion, a throw gives null; an empty
        // result gives null only when the input has the sealed-blob shape; and a controller that
        // returns its input leaves a plaintext row as it is stored.
        if (string.IsNullOrEmpty(stored) || !cryptoController.IsSQLEncryptionConverted())
        {
            return stored;
        }

        try
        {
            var decrypted = cryptoController.Decrypt(stored);
            if (string.IsNullOrEmpty(decrypted))
            {
                return LooksLikeEncryptedBlob(stored) ? null : stored;
            }
            return decrypted == stored ? stored : decrypted;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Base64 of the SHA-1 of the UTF-8 text, used by the salt-less branch of VerifyPassword.
    /// </summary>
    public static string SHA1(string plainText)
    {
        var data = Encoding.UTF8.GetBytes(plainText);

        using var sha = global::System.Security.Cryptography.SHA1.Create();

        return Convert.ToBase64String(sha.ComputeHash(data));
    }

    public static string SHA512(string plainText) => Convert.ToBase64String(
        global::System.Security.Cryptography.SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(plainText)));

    #region Symmetric

    public enum StoredSecretState
    {
        /// <summary>Nothing stored.</summary>
        Empty,

        /// <summary>Opens with no encryptor at all: a row written before encryption was on.</summary>
        Plain,
        /// <summary>
        /// Decrypts to a non-empty value that differs from the stored text.
        /// </summary>
        Encrypted,

        /// <summary>
        /// Cannot be read at all: sealed under a key rotation no longer holds, or a blob that
        /// does not even open. Clearing it would hide a readable outage, so the caller gets to
        /// decide rather than this class picking a side.
        /// </summary>
        Unreadable
    }

    /// <summary>
    /// Encrypts with AES under the fixed key and IV from GetSecretKey and returns base64. Equal
    /// inputs therefore always give equal outputs, and DecryptForAgent reverses the result. Null
    /// returns null.
    /// </summary>
    public static string? EncryptForAgent(string value)
    {
        if (value is null)
        {
            return null;
        }

        byte[]? textBytes = Encoding.UTF8.GetBytes(value);

        (var key, byte[] iv) = GetSecretKey();
        using var aesProvider = Aes.Create();
        using var cryptoTransform = aesProvider.CreateEncryptor(key, iv);
        using var sourceStream = new MemoryStream();
        // The inner using block must close the CryptoStream before ToArray, because closing it
        // writes the final padded block. MemoryStream.ToArray still works after the stream is
        // closed.
        using (var cryptoStream = new CryptoStream(sourceStream, cryptoTransform, CryptoStreamMode.Write))
        using (var memoryStream = new MemoryStream(textBytes))
        {
            memoryStream.CopyTo(cryptoStream);
        }

        return Convert.ToBase64String(sourceStream.ToArray());
    }

    /// <summary>
    /// Any failure, such as text that is not base64 or does not decrypt, returns the input
    /// unchanged, so values stored without agent encryption read back as they are.
    /// </summary>
    public static string? DecryptForAgent(string value)
    {
        try
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            (var key, byte[] iv) = GetSecretKey();

            using var aesProvider = Aes.Create();
            using var cryptoTransform = aesProvider.CreateDecryptor(key, iv);
            using var memoryStream = new MemoryStream();
            using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
            using (var writer = new MemoryStream(Convert.FromBase64String(value)))
            {
                writer.CopyTo(cryptoStream);
            }

            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }
        catch
        {
            return value;
        }
    }

    /// <summary>
    /// Runs PBKDF2-SHA256 with 100,000 iterations to get 48 bytes: the first 32 are the AES-256 key
    /// and the last 16 the IV. The derivation has fixed inputs, so every call gives the same pair,
    /// and it is rerun on each encrypt or decrypt.
    /// </summary>
    private static (byte[] key, byte[] iv) GetSecretKey()
    {
        var result = Rfc2898DeriveBytes.Pbkdf2(
            password: "AGENT_KEY_PASSWORD_PLACEHOLDER",
            salt: "AGENT_KEY_SALT_PLACEHOLDER"u8.ToArray(),
            iterations: 100000,
            hashAlgorithm: HashAlgorithmName.SHA256,
            outputLength: 48);

        return (result[..32], result[32..]);
    }
    #endregion

    /// <summary>
    /// Produces "$v1$&lt;iterations&gt;.&lt;salt&gt;.&lt;key&gt;" with a random 16-byte salt and a
    /// 32-byte PBKDF2-SHA512 key. With the default count this is "$v1$100000." followed by 24
    /// base64 characters, a dot and 44 more. A blank secret is rejected.
    /// </summary>
    public static string HashSecret(string secret, int iterations = DefaultIterations)
    {
        if (string.IsNullOrWhiteSpace(secret))
        {
            throw new ArgumentException("Secret cannot be empty");
        }

        var salt = RandomNumberGenerator.GetBytes(SaltSize);

        var key = Rfc2898DeriveBytes.Pbkdf2(
            password: secret,
            salt: salt,
            iterations: iterations,
            hashAlgorithm: HashAlgorithmName.SHA512,
            outputLength: HashSize);

        return $"{VersionPrefix}{iterations}.{Convert.ToBase64String(salt)}.{Convert.ToBase64String(key)}";
    }

    /// <summary>
    /// Re-derives the key with the stored iterations, salt and key length and compares in constant
    /// time. A missing prefix returns false with needsRehash set. A body without exactly three
    /// parts, or whose first part is not an integer, returns false. A match at fewer than
    /// DefaultIterations, such as 50000, returns true with needsRehash set.
    /// </summary>
    public static bool VerifyAndCheckRehash(string inputSecret, string storedValue, out bool needsRehash)
    {
        needsRehash = false;

        if (string.IsNullOrWhiteSpace(inputSecret) || string.IsNullOrWhiteSpace(storedValue))
        {
            return false;
        }

        // Anything without the versioned-PBKDF2 prefix is a legacy credential.
        // Force a fresh enrollment so the caller can mint and persist a new
        // secret in the new format.
        if (!storedValue.StartsWith(VersionPrefix))
        {
            needsRehash = true;
            return false;
        }

        var parts = storedValue[VersionPrefix.Length..].Split('.');
        if (parts.Length != 3 || !int.TryParse(parts[0], out var iterations))
        {
            return false;
        }

        // If the salt or key is not valid base64, Convert throws FormatException here instead of
        // the method returning false.
        var salt = Convert.FromBase64String(parts[1]);
        var key = Convert.FromBase64String(parts[2]);

        var inputKey = Rfc2898DeriveBytes.Pbkdf2(
            password: inputSecret,
            salt: salt,
            iterations: iterations,
            hashAlgorithm: HashAlgorithmName.SHA512,
            outputLength: key.Length);

        var result = CryptographicOperations.FixedTimeEquals(inputKey, key);

        if (result && iterations < DefaultIterations)
        {
            needsRehash = true;
        }

        return result;
    }
}
