// Stand-in for the Authorize.Net SDK (package AuthorizeNet, which no registry here serves). The
// payment gateway is a billing service and is not rebuilt: every controller answers with an error
// response, so no payment, profile or credential check ever succeeds through it. Only the members
// that TalleRex.Providers.Ecommerce.Authorize (TalleRex.Providers.Ecommerce.Authorize) and TalleRex.EnterpriseServer.Code's AuthorizeClient call are here.
using System;

namespace AuthorizeNet
{
    /// <summary>The gateway a call goes to.</summary>
    public class Environment
    {
        public static readonly Environment SANDBOX = new Environment("SANDBOX");
        public static readonly Environment PRODUCTION = new Environment("PRODUCTION");

        private Environment(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}

namespace AuthorizeNet.Api.Contracts.V1
{
    public enum messageTypeEnum { Ok, Error }

    public enum ItemChoiceType { transactionKey }

    public enum validationModeEnum { none, testMode, liveMode }

    public enum transactionTypeEnum { authCaptureTransaction, refundTransaction }

    public class merchantAuthenticationType
    {
        public string name;
        public ItemChoiceType ItemElementName;
        public object Item;
    }

    public class messagesTypeMessage
    {
        public string code;
        public string text;
    }

    public class messagesType
    {
        public messageTypeEnum resultCode;
        public messagesTypeMessage[] message;
    }

    public class ANetApiRequest
    {
        public merchantAuthenticationType merchantAuthentication;
    }

    public class ANetApiResponse
    {
        public messagesType messages;
    }

    public class authenticateTestRequest : ANetApiRequest { }
    public class authenticateTestResponse : ANetApiResponse { }

    public class customerProfileBaseType
    {
        public string merchantCustomerId;
        public string description;
        public string email;
    }

    public class customerProfileType : customerProfileBaseType { }

    public class customerProfileExType : customerProfileBaseType
    {
        public string customerProfileId;
    }

    public class customerProfileMaskedType : customerProfileExType
    {
        public customerPaymentProfileMaskedType[] paymentProfiles;
    }

    public enum customerTypeEnum
    {
        individual,
        business
    }

    public class creditCardMaskedType
    {
        public string cardNumber;
        public string expirationDate;
    }

    public class paymentMaskedType
    {
        /// <summary>A creditCardMaskedType or another masked payment.</summary>
        public object Item;
    }

    public class customerPaymentProfileMaskedType
    {
        public string customerPaymentProfileId;
        public bool defaultPaymentProfile;
        public customerTypeEnum customerType;
        public customerAddressType billTo;
        public paymentMaskedType payment;
    }

    public class getCustomerProfileIdsRequest : ANetApiRequest { }
    public class getCustomerProfileIdsResponse : ANetApiResponse
    {
        public string[] ids;
    }

    public class getCustomerProfileRequest : ANetApiRequest
    {
        public string customerProfileId;
        public bool unmaskExpirationDate;
        public bool unmaskExpirationDateSpecified;
    }
    public class getCustomerProfileResponse : ANetApiResponse
    {
        public customerProfileMaskedType profile;
    }

    public class createCustomerProfileRequest : ANetApiRequest
    {
        public customerProfileType profile;
    }
    public class createCustomerProfileResponse : ANetApiResponse
    {
        public string customerProfileId;
    }

    public class updateCustomerProfileRequest : ANetApiRequest
    {
        public customerProfileExType profile;
    }
    public class updateCustomerProfileResponse : ANetApiResponse { }

    public class deleteCustomerProfileRequest : ANetApiRequest
    {
        public string customerProfileId;
    }
    public class deleteCustomerProfileResponse : ANetApiResponse { }

    public class customerAddressType
    {
        public string firstName;
        public string lastName;
        public string company;
        public string address;
        public string city;
        public string state;
        public string zip;
        public string country;
        public string phoneNumber;
        public string faxNumber;
    }

    public class bankAccountType
    {
        /// <summary>The caller hands its own account-type value; the stand-in only carries it.</summary>
        public object accountType;
        public string routingNumber;
        public string accountNumber;
        public string nameOnAccount;
        public string bankName;
    }

    public class creditCardType
    {
        public string cardNumber;
        public string expirationDate;
        public string cardCode;
    }

    public class paymentType
    {
        /// <summary>A creditCardType or a bankAccountType.</summary>
        public object Item;
    }

    public class customerPaymentProfileType
    {
        /// <summary>The caller hands its own customer-type value; the stand-in only carries it.</summary>
        public object customerType;
        public customerAddressType billTo;
        public paymentType payment;
        public bool defaultPaymentProfile;
    }

    public class customerPaymentProfileExType : customerPaymentProfileType
    {
        public string customerPaymentProfileId;
    }

    public class createCustomerPaymentProfileRequest : ANetApiRequest
    {
        public string customerProfileId;
        public customerPaymentProfileType paymentProfile;
        public validationModeEnum validationMode;
    }
    public class createCustomerPaymentProfileResponse : ANetApiResponse
    {
        public string customerPaymentProfileId;
    }

    public class updateCustomerPaymentProfileRequest : ANetApiRequest
    {
        public string customerProfileId;
        public customerPaymentProfileExType paymentProfile;
        public validationModeEnum validationMode;
    }
    public class updateCustomerPaymentProfileResponse : ANetApiResponse { }

    public class deleteCustomerPaymentProfileRequest : ANetApiRequest
    {
        public string customerProfileId;
        public string customerPaymentProfileId;
    }
    public class deleteCustomerPaymentProfileResponse : ANetApiResponse { }

    public class paymentProfile
    {
        public string paymentProfileId;
    }

    public class customerProfilePaymentType
    {
        public bool createProfile;
        public string customerProfileId;
        public paymentProfile paymentProfile;
    }

    public class transactionRequestType
    {
        public string transactionType;
        public decimal amount;
        public customerProfilePaymentType profile;
        public string poNumber;
    }

    public class transactionResponseError
    {
        public string errorCode;
        public string errorText;
    }

    public class transactionResponse
    {
        public string transId;
        public transactionResponseError[] errors;
    }

    public class createTransactionRequest : ANetApiRequest
    {
        public transactionRequestType transactionRequest;
    }
    public class createTransactionResponse : ANetApiResponse
    {
        public transactionResponse transactionResponse;
    }

    public class transactionDetailsType
    {
        public string transId;
        public DateTime submitTimeLocal;
        public string transactionStatus;
        public string responseReasonDescription;
        public string authCode;
        public decimal authAmount;
        public decimal settleAmount;
    }

    public class getTransactionDetailsRequest : ANetApiRequest
    {
        public string transId;
    }
    public class getTransactionDetailsResponse : ANetApiResponse
    {
        public transactionDetailsType transaction;
    }
}

namespace AuthorizeNet.Api.Controllers.Bases
{
    using AuthorizeNet.Api.Contracts.V1;

    /// <summary>
    /// One gateway call. The stand-in reaches no gateway: after Execute the call's response says
    /// that the gateway refused it (result code Error), as the gateway answers a refused call.
    /// </summary>
    public abstract class ApiOperationBase<TQ, TS>
        where TQ : ANetApiRequest
        where TS : ANetApiResponse, new()
    {
        private TS apiResponse;

        protected ApiOperationBase(TQ request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            Request = request;
        }

        public TQ Request { get; }

        public void Execute(AuthorizeNet.Environment environment)
        {
            apiResponse = new TS
            {
                messages = new messagesType
                {
                    resultCode = messageTypeEnum.Error,
                    message = new[] { new messagesTypeMessage { code = "E00001", text = "The payment gateway (" + environment + ") is not reachable: Authorize.Net is a stand-in here." } }
                }
            };
        }

        public TS GetApiResponse() => apiResponse;

        /// <summary>Only for answers that are not of the call's response type; the stand-in gives none.</summary>
        public ANetApiResponse GetErrorResponse() => null;
    }
}

namespace AuthorizeNet.Api.Controllers
{
    using AuthorizeNet.Api.Contracts.V1;
    using AuthorizeNet.Api.Controllers.Bases;

    public class authenticateTestController : ApiOperationBase<authenticateTestRequest, authenticateTestResponse>
    {
        public authenticateTestController(authenticateTestRequest request) : base(request) { }
    }

    public class getCustomerProfileIdsController : ApiOperationBase<getCustomerProfileIdsRequest, getCustomerProfileIdsResponse>
    {
        public getCustomerProfileIdsController(getCustomerProfileIdsRequest request) : base(request) { }
    }

    public class getCustomerProfileController : ApiOperationBase<getCustomerProfileRequest, getCustomerProfileResponse>
    {
        public getCustomerProfileController(getCustomerProfileRequest request) : base(request) { }
    }

    public class createCustomerProfileController : ApiOperationBase<createCustomerProfileRequest, createCustomerProfileResponse>
    {
        public createCustomerProfileController(createCustomerProfileRequest request) : base(request) { }
    }

    public class updateCustomerProfileController : ApiOperationBase<updateCustomerProfileRequest, updateCustomerProfileResponse>
    {
        public updateCustomerProfileController(updateCustomerProfileRequest request) : base(request) { }
    }

    public class deleteCustomerProfileController : ApiOperationBase<deleteCustomerProfileRequest, deleteCustomerProfileResponse>
    {
        public deleteCustomerProfileController(deleteCustomerProfileRequest request) : base(request) { }
    }

    public class createCustomerPaymentProfileController : ApiOperationBase<createCustomerPaymentProfileRequest, createCustomerPaymentProfileResponse>
    {
        public createCustomerPaymentProfileController(createCustomerPaymentProfileRequest request) : base(request) { }
    }

    public class updateCustomerPaymentProfileController : ApiOperationBase<updateCustomerPaymentProfileRequest, updateCustomerPaymentProfileResponse>
    {
        public updateCustomerPaymentProfileController(updateCustomerPaymentProfileRequest request) : base(request) { }
    }

    public class deleteCustomerPaymentProfileController : ApiOperationBase<deleteCustomerPaymentProfileRequest, deleteCustomerPaymentProfileResponse>
    {
        public deleteCustomerPaymentProfileController(deleteCustomerPaymentProfileRequest request) : base(request) { }
    }

    public class createTransactionController : ApiOperationBase<createTransactionRequest, createTransactionResponse>
    {
        public createTransactionController(createTransactionRequest request) : base(request) { }
    }

    public class getTransactionDetailsController : ApiOperationBase<getTransactionDetailsRequest, getTransactionDetailsResponse>
    {
        public getTransactionDetailsController(getTransactionDetailsRequest request) : base(request) { }
    }
}
