using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    /// <summary>
    /// Read-only view over one user's ECOMMERCE_POLICY settings, loaded once in the constructor;
    /// later changes to the stored settings are not seen by an existing instance.
    /// </summary>
    public class ECommercePolicy
    {
        private readonly UserSettings _userSettings;
        /// <summary>
        /// The user controller is resolved here, so constructing a policy always performs a
        /// settings lookup for the given user.
        /// </summary>
        public ECommercePolicy(int userId, Defer<IUserController> userController)
        {
            _userSettings = userController.Value.GetUserSettings(userId, UserSettings.ECOMMERCE_POLICY);
        }

        /// <summary>
        /// Gets a value indicating whether ecommerce enabled.
        /// </summary> 
        public bool ECommerceEnabled
        {
            get
            {
                // A missing setting counts as disabled; the null check comes first so GetBool is
                // only asked about a key that exists.
                return _userSettings[UserSettings.ECOMMERCE_POLICY_Ecommerce_Enabled] != null &&
                       _userSettings.GetBool(UserSettings.ECOMMERCE_POLICY_Ecommerce_Enabled);
            }
        }

        public int PreBillDays
        {
            get
            {
                // An unset value means no pre-billing, so callers get 0 rather than a parse of a
                // missing key.
                if (_userSettings[UserSettings.ECOMMERCE_POLICY_PRE_BILL_DAYS] == null)
                {
                    return 0;
                }

                return _userSettings.GetInt(UserSettings.ECOMMERCE_POLICY_PRE_BILL_DAYS);
            }
        }

        /// <summary>
        /// Gets authorize environment.
        /// </summary>
        public string AuthorizeEnvironment
        {
            // Returned as stored, possibly null; callers decide how an unset environment is
            // treated.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_Environment]; }
        }

        /// <summary>
        /// Gets authorize ApiLoginID For Test.
        /// </summary>
        public string AuthorizeApiLoginIDForTest
        {
            // Test and live credentials are kept under separate keys; which pair is used depends
            // on the environment setting, not on this class.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_ApiLoginID_For_Test];  }
        }

        /// <summary>
        /// Gets authorize ApiLoginID.
        /// </summary>
        public string AuthorizeApiLoginID
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_ApiLoginID]; }
        }

        /// <summary>
        /// Gets authorize ApiTransactionKey For Test.
        /// </summary>
        public string AuthorizeApiTransactionKeyForTest
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_ApiTransactionKey_For_Test]; }
        }

        /// <summary>
        /// Gets authorize ApiTransactionKey.
        /// </summary>
        public string AuthorizeApiTransactionKey
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_ApiTransactionKey]; }
        }

        /// <summary>
        /// Gets TaxJar ApiToken.
        /// </summary>
        public string TaxJarApiToken
        {
            // Tax-service settings are returned raw and may be null when the user has not
            // configured them.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_TAXJAR_ApiToken]; }
        }

        /// <summary>
        /// Gets TaxJar FromCountry.
        /// </summary>
        public string TaxJarFromCountry
        {
            // The From* values together form the origin address sent for tax calculation; each can
            // be null independently.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_TAXJAR_FromCountry]; }
        }

        /// <summary>
        /// Gets TaxJar FromZip.
        /// </summary>
        public string TaxJarFromZip
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_TAXJAR_FromZip]; }
        }

        /// <summary>
        /// Gets TaxJar FromState.
        /// </summary>
        public string TaxJarFromState
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_TAXJAR_FromState]; }
        }

        /// <summary>
        /// Gets TaxJar FromCity.
        /// </summary>
        public string TaxJarFromCity
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_TAXJAR_FromCity]; }
        }

        /// <summary>
        /// Gets TaxJar FromStreet.
        /// </summary>
        public string TaxJarFromStreet
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_TAXJAR_FromStreet]; }
        }

        /// <summary>
        /// Gets a value indicating whether the Wells Fargo Api is enabled for this user.
        /// </summary>
        public bool WellsFargoApiEnabled
        {
            get
            {
                // Same rule as ECommerceEnabled: an absent key means the bank API is off for this
                // user.
                return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_API_Enabled] != null &&
                       _userSettings.GetBool(UserSettings.ECOMMERCE_POLICY_WFG_API_Enabled);
            }
        }

        /// <summary>
        /// Wells Fargo consumer key
        /// </summary>
        public string WellsFargoApiConsumerKey
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ApiConsumerKey]; }
        }

        /// <summary>
        /// Wells Fargo consumer key for Staging environment
        /// </summary>
        public string WellsFargoApiConsumerKeyForTest
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ApiConsumerKey_ForTest]; }
        }

        /// <summary>
        /// Wells Fargo consumer secret
        /// </summary>
        public string WellsFargoApiConsumerSecret
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ApiConsumerSecret]; }
        }

        /// <summary>
        /// Wells Fargo consumer secret for Staging environment
        /// </summary>
        public string WellsFargoApiConsumerSecretForTest
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ApiConsumerSecret_ForTest]; }
        }

        /// <summary>
        /// Wells Fargo environment
        /// </summary>
        public string WellsFargoEnvironment
        {
            // CheckACHPaymentsStatus compares this with the exact string "PRODUCTION"; any other
            // value, including null, is treated as a non-production environment.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ApiEnvironment]; }
        }

        /// <summary>
        /// Wells Fargo CompanyId
        /// </summary>
        public string WellsFargoGatewayCompanyId
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_CompanyId]; }
        }

        /// <summary>
        /// Wells Fargo payee account number
        /// </summary>
        public string WellsFargoPayeeBankAccountNumber
        {
            // The payee bank fields are copied into the Payee bank block of every ACH payment
            // built by NewACHPayment.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankAccountNumber]; }
        }

        /// <summary>
        /// Wells Fargo payee account type
        /// </summary>
        public string WellsFargoPayeeBankAccountType
        {
            // Must hold a BankAccountType member name, because NewACHPayment passes it to
            // Enum.Parse; null or an unknown name throws there.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankAccountType]; }
        }

        /// <summary>
        /// Wells Fargo payee account address
        /// </summary>
        public string WellsFargoPayeeBankAddress
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankAddress]; }
        }

        /// <summary>
        /// Wells Fargo payee account city
        /// </summary>
        public string WellsFargoPayeeBankCity
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankCity]; }
        }

        /// <summary>
        /// Wells Fargo payee account country
        /// </summary>
        public string WellsFargoPayeeBankCountry
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankCountry]; }
        }

        /// <summary>
        /// Wells Fargo payee account id (ABA)
        /// </summary>
        public string WellsFargoPayeeBankId
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankId]; }
        }

        /// <summary>
        /// Wells Fargo payee account name
        /// </summary>
        public string WellsFargoPayeeBankName
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankName]; }
        }

        /// <summary>
        /// Wells Fargo payee account postal code
        /// </summary>
        public string WellsFargoPayeeBankPostalCode
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankPostalCode]; }
        }

        /// <summary>
        /// Wells Fargo payee account state
        /// </summary>
        public string WellsFargoPayeeBankState
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_BankState]; }
        }

        /// <summary>
        /// Wells Fargo payment format
        /// </summary>
        public string WellsFargoPaymentFormat
        {
            // Must hold a PaymentFormat member name for the same Enum.Parse reason.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_PaymentFormat]; }
        }

        /// <summary>
        /// Production certificate thumbprint
        /// </summary>
        public string WellsFargoProductionCertificateThumbprint
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ProductionCertificateThumbprint]; }
        }

        /// <summary>
        /// Validation certificate thumbprint
        /// </summary>
        public string WellsFargoValidationCertificateThumbprint
        {
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_ValidationCertificateThumbprint]; }
        }

        /// <summary>
        /// Payment Id for check in staging environment
        /// </summary>
        public string WellsFargoPaymentIdForCheckTesting
        {
            // Outside production this id replaces each transaction's own id when checking status;
            // when null, the transaction id is used.
            get { return _userSettings[UserSettings.ECOMMERCE_POLICY_WFG_PaymentIdForCheckTesting]; }
        }
    }
}
