/*
 * Models an Entra authentication method as a base record with one subclass per method kind, and
 * round-trips a subclass through JSON. Serialize writes the whole object into SerializedObject,
 * using its runtime type so that subclass fields are included. GetOriginAuthMethod later reads
 * that string back as the subclass that matches AuthMethodType. Both steps depend on
 * SerializedObject and AuthMethodType, so both must be set before the read-back, and the type
 * field alone decides which subclass the JSON is read into.
 */
using TalleRex.Providers.Base.Common;
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods
{
    public class AuthMethod
    {
        public const string AzureMfaClientApplicationId = "981f26a1-7f43-403b-a875-f8b09b8cd720";

        public string Id { get; set; }

        public string OdataType { get; set; }

        public AuthMethodType AuthMethodType { get; set; }

        /// <summary>
        /// Holds the JSON text that Serialize produces and GetOriginAuthMethod consumes. Because it
        /// is itself a public property, the JSON that is written also contains its previous value,
        /// which is null on a first call.
        /// </summary>
        public string SerializedObject { get; set; }

        public void Serialize()
        {
            SerializedObject = JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Chooses the concrete class from AuthMethodType, not from the JSON text. A
        /// PhoneAuthMethod serialized with AuthMethodType set to Email therefore comes back as an
        /// EmailAuthMethod with only the matching fields filled, because JSON properties the target
        /// class lacks are skipped by default.
        /// </summary>
        public AuthMethod GetOriginAuthMethod()
        {
            if (AuthMethodType == AuthMethodType.Phone)
            {
                return JsonConvert.DeserializeObject<PhoneAuthMethod>(SerializedObject);
            }

            if (AuthMethodType == AuthMethodType.Email)
            {
                return JsonConvert.DeserializeObject<EmailAuthMethod>(SerializedObject);
            }

            if (AuthMethodType == AuthMethodType.TemporaryAccessPass)
            {
                return JsonConvert.DeserializeObject<TemporaryAccessPassAuthMethod>(SerializedObject);
            }

            if (AuthMethodType == AuthMethodType.MicrosoftAuthenticator)
            {
                return JsonConvert.DeserializeObject<MicrosoftAuthenticatorAuthMethod>(SerializedObject);
            }

            if (AuthMethodType == AuthMethodType.Fido2)
            {
                return JsonConvert.DeserializeObject<Fido2AuthMethod>(SerializedObject);
            }

            if (AuthMethodType == AuthMethodType.SoftwareOath)
            {
                return JsonConvert.DeserializeObject<SoftwareOathAuthMethod>(SerializedObject);
            }

            if (AuthMethodType == AuthMethodType.WindowsHelloForBusiness)
            {
                return JsonConvert.DeserializeObject<WindowsHelloForBusinessAuthMethod>(SerializedObject);
            }

            // Any AuthMethodType value without a branch above yields null, so callers must handle
            // a null result.
            return null;
        }
    }

    public class PhoneAuthMethod : AuthMethod
    {
        public string PhoneNumber { get; set; }

        public string SmsSignInState { get; set; }

        public AuthPhoneType PhoneType { get; set; }
    }

    public class EmailAuthMethod : AuthMethod
    {
        public string EmailAddress { get; set; }
    }

    public class TemporaryAccessPassAuthMethod : AuthMethod
    {
        public DateTimeOffset? StartDateTime { get; set; }

        public int? LifeTimeMinutes { get; set; }

        public bool? IsUsableOnce { get; set; }

        public string TemporaryAccessPass { get; set; }
    }

    public class MicrosoftAuthenticatorAuthMethod : AuthMethod
    {
        public string DisplayName { get; set; }

        public string DeviceTag { get; set; }

        public string PhoneAppVersion { get; set; }
    }

    public class Fido2AuthMethod : AuthMethod
    {
        public string DisplayName { get; set; }

        public string Model { get; set; }
    }

    public class SoftwareOathAuthMethod : AuthMethod
    {
        [SecretField]
        public string SecretKey { get; set; }
    }

    public class WindowsHelloForBusinessAuthMethod : AuthMethod
    {
        public string DisplayName { get; set; }

        public string Model { get; set; }
    }
}
