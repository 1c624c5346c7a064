/*
 * Client proxy methods that forward Entra ID authentication-method and Microsoft Online
 * maintenance operations to an enterprise server, one POST request per call. Each method builds a
 * route from "esMicrosoftOnlineServices/" plus an operation name with EnviromentHelper.GetUri,
 * posts its arguments, and checks result.IsSuccess, throwing the exception from GetException on
 * failure. On success it returns result.Data, or nothing for operations without a payload. Every
 * operation except email creation comes as a pair: a synchronous method that blocks through
 * AsyncHelpers.RunSync and an async method that awaits the same request. No state is kept between
 * calls beyond what the ServiceProxy base holds.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    /// <inheritdoc />
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <inheritdoc cref="IMicrosoftOnlineServices.CreateEmailAuthMethod"/>
        //  Entra ID Authentication Methods Methods for email methods
        public async Task<EmailAuthMethod?> CreateEmailAuthMethodAsync(int orgItemId, string userPrincipalName, string emailAddress)
        {
            // Posts orgItemId, userPrincipalName and emailAddress in an anonymous object whose
            // property names come from the local variable names, so renaming a parameter renames
            // the field the server receives. The first type argument is the expected payload type
            // and the second is the body type.
            var result = await SendPostRequestAsync<EmailAuthMethod, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateEmailAuthMethod"), new { orgItemId, userPrincipalName, emailAddress });
            // A failed call never reaches the return, so callers see failures as exceptions rather
            // than as a null result.
            if (!result.IsSuccess)
            {
                // Throwing inside an async method faults the returned task, so the exception
                // reaches callers when they await it.
                throw result.GetException();
            }

            // The return type allows null, so a successful call may still hand back null. Callers
            // should check before using the created method.
            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteEmailAuthMethod"/>
        public void DeleteEmailAuthMethod(int orgItemId, string userPrincipalName, string emailMethodId)
        {
            // Blocking twin of DeleteEmailAuthMethodAsync: RunSync holds the calling thread until
            // the posted request completes. The lambda lets RunSync start the task itself. The
            // non-generic SendPostRequestAsync overload is used because no payload comes back.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteEmailAuthMethod"), new { orgItemId, userPrincipalName, emailMethodId }));
            // Only success is checked, because this path has no data to read.
            if (!result.IsSuccess)
            {
                // On the synchronous path the exception is thrown directly on the calling thread
                // once RunSync has returned the result.
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteEmailAuthMethod"/>
        public async Task DeleteEmailAuthMethodAsync(int orgItemId, string userPrincipalName, string emailMethodId)
        {
            // The id is sent as emailMethodId. Other delete routes in this class use
            // phoneMethodId, temporaryAccessPassMethodId or methodId, so each body's field name
            // must match its own route and cannot be unified.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteEmailAuthMethod"), new { orgItemId, userPrincipalName, emailMethodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CreatePhoneAuthMethod"/>
        //  Entra ID Authentication Methods Methods for phone methods
        public PhoneAuthMethod? CreatePhoneAuthMethod(int orgItemId, string userPrincipalName, string phoneNumber, AuthPhoneType phoneType)
        {
            // phoneType travels with phoneNumber in the same body, so the number and its
            // AuthPhoneType kind reach the server in one request. The call blocks until the
            // created PhoneAuthMethod or a failure comes back.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PhoneAuthMethod, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreatePhoneAuthMethod"), new { orgItemId, userPrincipalName, phoneNumber, phoneType }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Returns the payload carried by the result. The return type allows null even after
            // success.
            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CreatePhoneAuthMethod"/>
        public async Task<PhoneAuthMethod?> CreatePhoneAuthMethodAsync(int orgItemId, string userPrincipalName, string phoneNumber, AuthPhoneType phoneType)
        {
            // Same route and body as the synchronous CreatePhoneAuthMethod. Each version builds
            // its own anonymous object, so a change to the server contract must be made in both.
            var result = await SendPostRequestAsync<PhoneAuthMethod, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreatePhoneAuthMethod"), new { orgItemId, userPrincipalName, phoneNumber, phoneType });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeletePhoneAuthMethod"/>
        public void DeletePhoneAuthMethod(int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            // The phone method is identified by phoneMethodId together with orgItemId and
            // userPrincipalName, and all three go in one body to the DeletePhoneAuthMethod route.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeletePhoneAuthMethod"), new { orgItemId, userPrincipalName, phoneMethodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeletePhoneAuthMethod"/>
        public async Task DeletePhoneAuthMethodAsync(int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            // Awaited form of the same delete. The task completes without a value, or faults with
            // the exception from GetException.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeletePhoneAuthMethod"), new { orgItemId, userPrincipalName, phoneMethodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.PhoneAuthMethodEnableSmsSignIn"/>
        public void PhoneAuthMethodEnableSmsSignIn(int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            // Enabling and disabling SMS sign-in use separate routes with identical bodies, so the
            // route string alone decides which action runs.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/PhoneAuthMethodEnableSmsSignIn"), new { orgItemId, userPrincipalName, phoneMethodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.PhoneAuthMethodEnableSmsSignIn"/>
        public async Task PhoneAuthMethodEnableSmsSignInAsync(int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            // Awaited version of the enable call, with the same three fields under the same names.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/PhoneAuthMethodEnableSmsSignIn"), new { orgItemId, userPrincipalName, phoneMethodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.PhoneAuthMethodDisableSmsSignIn"/>
        public void PhoneAuthMethodDisableSmsSignIn(int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            // Mirror of PhoneAuthMethodEnableSmsSignIn that posts to the DisableSmsSignIn route.
            // The body is built the same way from orgItemId, userPrincipalName and phoneMethodId.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/PhoneAuthMethodDisableSmsSignIn"), new { orgItemId, userPrincipalName, phoneMethodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.PhoneAuthMethodDisableSmsSignIn"/>
        public async Task PhoneAuthMethodDisableSmsSignInAsync(int orgItemId, string userPrincipalName, string phoneMethodId)
        {
            // Async disable. The route string is the only difference from
            // PhoneAuthMethodEnableSmsSignInAsync.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/PhoneAuthMethodDisableSmsSignIn"), new { orgItemId, userPrincipalName, phoneMethodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CreateTemporaryAccessPassAuthMethod"/>
        // Entra ID Authentication Methods Methods for temporary access pass methods
        public TemporaryAccessPassAuthMethod? CreateTemporaryAccessPassAuthMethod(int orgItemId, string userPrincipalName, int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime)
        {
            // lifeTimeMinutes, isUsableOnce and startDateTime are nullable and are placed in the
            // body unchanged. The client does not substitute a default for any null.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TemporaryAccessPassAuthMethod, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateTemporaryAccessPassAuthMethod"), new { orgItemId, userPrincipalName, lifeTimeMinutes, isUsableOnce, startDateTime }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // The returned TemporaryAccessPassAuthMethod is the server's payload, and the return
            // type allows null even after a successful call.
            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CreateTemporaryAccessPassAuthMethod"/>
        public async Task<TemporaryAccessPassAuthMethod?> CreateTemporaryAccessPassAuthMethodAsync(int orgItemId, string userPrincipalName, int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime)
        {
            // Example: lifeTimeMinutes 60, isUsableOnce true and a null startDateTime build a body
            // with those three values plus orgItemId and userPrincipalName. The awaited result
            // then yields the created pass or the call throws.
            var result = await SendPostRequestAsync<TemporaryAccessPassAuthMethod, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateTemporaryAccessPassAuthMethod"), new { orgItemId, userPrincipalName, lifeTimeMinutes, isUsableOnce, startDateTime });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteTemporaryAccessPassAuthMethod"/>
        public void DeleteTemporaryAccessPassAuthMethod(int orgItemId, string userPrincipalName, string temporaryAccessPassMethodId)
        {
            // For this route the id field is named temporaryAccessPassMethodId, unlike the plain
            // methodId used by the FIDO2, authenticator, software OATH and Windows Hello delete
            // calls below.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteTemporaryAccessPassAuthMethod"), new { orgItemId, userPrincipalName, temporaryAccessPassMethodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteTemporaryAccessPassAuthMethod"/>
        public async Task DeleteTemporaryAccessPassAuthMethodAsync(int orgItemId, string userPrincipalName, string temporaryAccessPassMethodId)
        {
            // Async form of the temporary access pass delete, with the same field names as the
            // blocking version.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteTemporaryAccessPassAuthMethod"), new { orgItemId, userPrincipalName, temporaryAccessPassMethodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteFido2AuthMethod"/>
        public void DeleteFido2AuthMethod(int orgItemId, string userPrincipalName, string methodId)
        {
            // From here the delete calls share the field name methodId, so only the route segment
            // tells which kind of authentication method the id belongs to.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteFido2AuthMethod"), new { orgItemId, userPrincipalName, methodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteFido2AuthMethod"/>
        public async Task DeleteFido2AuthMethodAsync(int orgItemId, string userPrincipalName, string methodId)
        {
            // Awaited FIDO2 delete. A failure surfaces as the exception from GetException when the
            // task is awaited.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteFido2AuthMethod"), new { orgItemId, userPrincipalName, methodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteMicrosoftAuthenticatorAuthMethod"/>
        public void DeleteMicrosoftAuthenticatorAuthMethod(int orgItemId, string userPrincipalName, string methodId)
        {
            // Posts to the DeleteMicrosoftAuthenticatorAuthMethod route with the same three fields
            // as the FIDO2 delete.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteMicrosoftAuthenticatorAuthMethod"), new { orgItemId, userPrincipalName, methodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteMicrosoftAuthenticatorAuthMethod"/>
        public async Task DeleteMicrosoftAuthenticatorAuthMethodAsync(int orgItemId, string userPrincipalName, string methodId)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteMicrosoftAuthenticatorAuthMethod"), new { orgItemId, userPrincipalName, methodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteSoftwareOathAuthMethod"/>
        public void DeleteSoftwareOathAuthMethod(int orgItemId, string userPrincipalName, string methodId)
        {
            // Software OATH delete. The body is identical to the other methodId deletes and only
            // the route differs.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteSoftwareOathAuthMethod"), new { orgItemId, userPrincipalName, methodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteSoftwareOathAuthMethod"/>
        public async Task DeleteSoftwareOathAuthMethodAsync(int orgItemId, string userPrincipalName, string methodId)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteSoftwareOathAuthMethod"), new { orgItemId, userPrincipalName, methodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteWindowsHelloForBusinessAuthMethod"/>
        public void DeleteWindowsHelloForBusinessAuthMethod(int orgItemId, string userPrincipalName, string methodId)
        {
            // Windows Hello for Business delete, blocking through RunSync like the other
            // synchronous deletes.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteWindowsHelloForBusinessAuthMethod"), new { orgItemId, userPrincipalName, methodId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.DeleteWindowsHelloForBusinessAuthMethod"/>
        public async Task DeleteWindowsHelloForBusinessAuthMethodAsync(int orgItemId, string userPrincipalName, string methodId)
        {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteWindowsHelloForBusinessAuthMethod"), new { orgItemId, userPrincipalName, methodId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.SynchronizeAadUsersAdditionalAttributes"/>
        public ResultObject? SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId)
        {
            // This call and the next few identify the organization as itemId rather than
            // orgItemId, so their body field names differ from the authentication-method calls
            // above.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SynchronizeAadUsersAdditionalAttributes"), new { itemId, accountId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            // Returns the server's ResultObject payload. A failed request result is thrown before
            // this point, but any status carried inside the ResultObject is left for the caller to
            // inspect.
            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.SynchronizeAadUsersAdditionalAttributes"/>
        public async Task<ResultObject?> SynchronizeAadUsersAdditionalAttributesAsync(int itemId, int accountId)
        {
            var result = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SynchronizeAadUsersAdditionalAttributes"), new { itemId, accountId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.IsO365AccountWithOnPremiseSyncDisabled"/>
        public bool IsO365AccountWithOnPremiseSyncDisabled(int itemId, int accountId)
        {
            // The payload type is bool, so Data is a non-nullable value and the caller receives
            // the server's answer directly.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsO365AccountWithOnPremiseSyncDisabled"), new { itemId, accountId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.IsO365AccountWithOnPremiseSyncDisabled"/>
        public async Task<bool> IsO365AccountWithOnPremiseSyncDisabledAsync(int itemId, int accountId)
        {
            // Async form that posts itemId and accountId under the same names as the blocking
            // call.
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsO365AccountWithOnPremiseSyncDisabled"), new { itemId, accountId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CheckExistenceActiveTaskForProcessLicenses"/>
        public bool CheckExistenceActiveTaskForProcessLicenses(int itemId, string offerIdRegex)
        {
            // offerIdRegex is not validated or compiled here. It is sent as given together with
            // itemId.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckExistenceActiveTaskForProcessLicenses"), new { itemId, offerIdRegex }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CheckExistenceActiveTaskForProcessLicenses"/>
        public async Task<bool> CheckExistenceActiveTaskForProcessLicensesAsync(int itemId, string offerIdRegex)
        {
            // Awaited version with the same route and body.
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckExistenceActiveTaskForProcessLicenses"), new { itemId, offerIdRegex });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CheckExistenceActiveScheduleTaskForProcessLicenses"/>
        public bool CheckExistenceActiveScheduleTaskForProcessLicenses(int itemId, string offerIdRegex)
        {
            // Differs from CheckExistenceActiveTaskForProcessLicenses only in the route segment.
            // Both take itemId and offerIdRegex and return a bool.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckExistenceActiveScheduleTaskForProcessLicenses"), new { itemId, offerIdRegex }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CheckExistenceActiveScheduleTaskForProcessLicenses"/>
        public async Task<bool> CheckExistenceActiveScheduleTaskForProcessLicensesAsync(int itemId, string offerIdRegex)
        {
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckExistenceActiveScheduleTaskForProcessLicenses"), new { itemId, offerIdRegex });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CheckDeltaLinkFailed"/>
        public bool CheckDeltaLinkFailed(int orgItemId)
        {
            // Unlike the other calls, the body here is the bare orgItemId integer rather than an
            // anonymous object. The request therefore carries a plain number with no property
            // name, and the server side must accept that shape.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckDeltaLinkFailed"), orgItemId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.CheckDeltaLinkFailed"/>
        public async Task<bool> CheckDeltaLinkFailedAsync(int orgItemId)
        {
            // Async form, also posting the bare integer as the body.
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckDeltaLinkFailed"), orgItemId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.ResetDeltaLink"/>
        public void ResetDeltaLink(int orgItemId)
        {
            // ResetDeltaLink also posts the bare orgItemId. The non-generic overload is used
            // because nothing is returned.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResetDeltaLink"), orgItemId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.ResetDeltaLink"/>
        public async Task ResetDeltaLinkAsync(int orgItemId)
        {
            // Awaited reset. The task faults with the exception from GetException if the request
            // does not succeed.
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResetDeltaLink"), orgItemId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.BeginTwoWayAuthentication"/>
        public bool BeginTwoWayAuthentication(int orgItemId, int accountId)
        {
            // Sends orgItemId and accountId and returns the server's bool. This version blocks the
            // calling thread until the answer arrives.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/BeginTwoWayAuthentication"), new { orgItemId, accountId }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }

        /// <inheritdoc cref="IMicrosoftOnlineServices.BeginTwoWayAuthentication"/>
        public async Task<bool> BeginTwoWayAuthenticationAsync(int orgItemId, int accountId)
        {
            // Async counterpart that awaits the same request and returns the same bool payload.
            var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/BeginTwoWayAuthentication"), new { orgItemId, accountId });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }

            return result.Data;
        }
    }
}
