// Stand-in for the "TwoFactor" authenticator library (not served): time-based codes (RFC 6238, 30 s, 6 digits,
// SHA-1, as authenticator apps make them) of a secret given as text, whose ASCII bytes are the key.
using System.Text;
using OtpNet;

namespace TwoFactor
{
    public static class TimeBasedOneTimePassword
    {
        /// <summary>True where the code is the secret's code of now or of up to <paramref name="window"/> steps before or after.</summary>
        public static bool IsValid(string secret, string code, int window)
        {
            if (string.IsNullOrEmpty(secret) || string.IsNullOrEmpty(code)) return false;
            var totp = new Totp(Encoding.ASCII.GetBytes(secret));
            return totp.VerifyTotp(code.Trim(), out _, new VerificationWindow(window, window));
        }
    }

    /// <summary>Base32 (RFC 4648), the form in which authenticator apps take the key.</summary>
    public class Base32Encoder
    {
        public string Encode(byte[] data)
        {
            return Base32Encoding.ToString(data);
        }
    }
}
