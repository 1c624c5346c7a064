using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ConnectWiseCustomerTicketTests
    {
        // The portal's bucket filter: a bucket with no statuses configured matches nothing (null: the
        // controller answers an empty page without calling ConnectWise); otherwise the bucket's statuses
        // and a ticket-number search are joined into one condition.
        [Fact]
        public void BucketConditionsMatchNothingForAnEmptyBucketAndJoinStatusesWithTheSearch()
        {
            var taxonomy = new ConnectWiseApiCustomerTicketTaxonomy
            {
                Waiting = new List<string>(),
                Closed = new List<string> { "Closed", "Resolved" },
            };

            Assert.Null(CustomerTicketConditions.Build("waiting", taxonomy, null));
            Assert.Equal("", CustomerTicketConditions.Build("all", taxonomy, " "));
            Assert.Equal("status/name in (\"Closed\",\"Resolved\") AND (summary contains \"#42\" OR id=42)",
                CustomerTicketConditions.Build("Closed", taxonomy, "#42"));
        }

        // A portal customer may only act on a ticket of their own company, raised for their email.
        [Fact]
        public void ACustomerTicketMustBeInTheCompanyAndForTheContact()
        {
            var ticket = new ConnectWiseApiTicket { CompanyIdentifier = "Contoso", ContactEmailAddress = "Ann@contoso.com" };

            Assert.True(ConnectWiseController.IsCustomerTicket(ticket, "contoso", "ann@CONTOSO.com"));
            Assert.False(ConnectWiseController.IsCustomerTicket(ticket, "contoso", "bob@contoso.com"));
            Assert.False(ConnectWiseController.IsCustomerTicket(ticket, "Fabrikam", "ann@contoso.com"));
            Assert.False(ConnectWiseController.IsCustomerTicket(ticket, " ", null));
        }
    }
}
