/*
 * Plain record of a charge: an amount against a user and a package, with its creation time; it
 * holds no logic.
 */
using System;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class Charge
    {
        public int Id { get; set; }        
        public int UserId { get; set; }        
        public int PackageId { get; set; }        
        public decimal Amount { get; set; }        
        public DateTime CreatedAt { get; set; }
    }
}
