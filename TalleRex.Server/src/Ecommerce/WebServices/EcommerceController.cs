using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Ecommerce;
namespace TalleRex.Providers.Ecommerce.WebServices
{
    [GeneratedCode("TalleRex", "2.0.0.2586"), SecurityPolicy("ServerPolicy")]
    [RoutePrefix("Ecommerce")]
    [DesignerCategory(""), DebuggerStepThrough, ToolboxItem(false)]
    public class EcommerceController : ApiController
    {
        private Ecommerce _service = new Ecommerce();
        [FromBody]
        public class VerifySettingsArgs
        {
            public string apiLoginId { get; set; }
            public string apiTransactionKey { get; set; }
            public string environment { get; set; }
        }
        [HttpPost]
        [Route("VerifySettings")]
        public bool VerifySettings([FromBody]VerifySettingsArgs body)
        {
            return _service.VerifySettings(body.apiLoginId, body.apiTransactionKey, body.environment);
        }
        [HttpPost]
        [Route("CreateCustomerProfile")]
        public string CreateCustomerProfile([FromBody]CustomerProfile customerProfile)
        {
            return _service.CreateCustomerProfile(customerProfile);
        }
        [HttpPost]
        [Route("UpdateCustomerProfile")]
        public void UpdateCustomerProfile([FromBody]CustomerProfile customerProfile)
        {
            _service.UpdateCustomerProfile(customerProfile);
        }
        [HttpDelete]
        [Route("DeleteCustomerProfile/{id}")]
        public void DeleteCustomerProfile(string id)
        {
            _service.DeleteCustomerProfile(id);
        }
        [HttpPost]
        [Route("GetCustomerProfiles")]
        public CustomerProfile[] GetCustomerProfiles([FromBody]string[] excludeIds)
        {
            return _service.GetCustomerProfiles(excludeIds);
        }
        [HttpGet]
        [Route("GetCustomerProfile/{id}")]
        public CustomerProfile GetCustomerProfile(string id)
        {
            return _service.GetCustomerProfile(id);
        }
        [HttpDelete]
        [Route("DeleteCustomerPaymentProfile/{customerProfileId}/{customerPaymentProfileId}")]
        public void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId)
        {
            _service.DeleteCustomerPaymentProfile(customerProfileId, customerPaymentProfileId);
        }
        [FromBody]
        public class UpdateCustomerPaymentProfileArgs
        {
            public string customerProfileId { get; set; }
            public CustomerPaymentProfile paymentProfile;
        }
        [HttpPost]
        [Route("UpdateCustomerPaymentProfile")]
        public void UpdateCustomerPaymentProfile([FromBody]UpdateCustomerPaymentProfileArgs body)
        {
            _service.UpdateCustomerPaymentProfile(body.customerProfileId, body.paymentProfile);
        }
        [FromBody]
        public class CreateCustomerPaymentProfileArgs
        {
            public string customerProfileId { get; set; }
            public CustomerPaymentProfile paymentProfile;
        }
        [HttpPost]
        [Route("CreateCustomerPaymentProfile")]
        public string CreateCustomerPaymentProfile([FromBody]CreateCustomerPaymentProfileArgs body)
        {
            return _service.CreateCustomerPaymentProfile(body.customerProfileId, body.paymentProfile);
        }
        [FromBody]
        public class CreateTransactionArgs
        {
            public string customerProfileId { get; set; }
            public Transaction transaction;
        }
        [HttpPost]
        [Route("CreateTransaction")]
        public string CreateTransaction([FromBody]CreateTransactionArgs body)
        {
            return _service.CreateTransaction(body.customerProfileId, body.transaction);
        }
        [HttpGet]
        [Route("GetTransactionDetails/{id}")]
        public TransactionDetails GetTransactionDetails(string id)
        {
            return _service.GetTransactionDetails(id);
        }
        [FromBody]
        public class VerifyTaxJarSettingsArgs
        {
            public string apiToken { get; set; }
            public TaxJarAddress address;
        }
        [HttpPost]
        [Route("VerifyTaxJarSettings")]
        public bool VerifyTaxJarSettings([FromBody]VerifyTaxJarSettingsArgs body)
        {
            return _service.VerifyTaxJarSettings(body.apiToken, body.address);
        }
        [HttpPost]
        [Route("VerifyTaxJarAddress")]
        public TaxJarAddress VerifyTaxJarAddress([FromBody]TaxJarAddress address)
        {
            return _service.VerifyTaxJarAddress(address);
        }
        [FromBody]
        public class GetTaxForOrderArgs
        {
            public TaxJarLineItem[] taxItems { get; set; }
            public TaxJarAddress customerAddress;
            public TaxJarAddress[] nexusAddresses { get; set; }
        }
        [HttpPost]
        [Route("GetTaxForOrder")]
        public TaxJarOrderPrice GetTaxForOrder([FromBody]GetTaxForOrderArgs body)
        {
            return _service.GetTaxForOrder(body.taxItems, body.customerAddress, body.nexusAddresses);
        }
        [HttpGet]
        [Route("GetTaxJarCategories")]
        public TaxJarCategory[] GetTaxJarCategories()
        {
            return _service.GetTaxJarCategories();
        }
        [FromBody]
        public class CreateTaxJarOrderTransactionArgs
        {
            public int invoiceId;
            public DateTime invoiceDate;
            public TaxJarAddress customerAddress;
            public TaxJarLineItem[] taxItems { get; set; }
            public decimal taxesAmount;
        }
        [HttpPost]
        [Route("CreateTaxJarOrderTransaction")]
        public void CreateTaxJarOrderTransaction([FromBody]CreateTaxJarOrderTransactionArgs body)
        {
            _service.CreateTaxJarOrderTransaction(body.invoiceId, body.invoiceDate, body.customerAddress, body.taxItems, body.taxesAmount);
        }
    }
}
