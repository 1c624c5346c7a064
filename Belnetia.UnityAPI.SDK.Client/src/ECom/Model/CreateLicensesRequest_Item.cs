using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    /// <summary>
    /// A product line of a license order.
    /// </summary>
    public class CreateLicensesRequest_Item
    {
        public string PartnerProductId { get; set; }

        [Required]
        public int Seats { get; set; }

        public float? ListPrice { get; set; }

        public float? UnitPrice { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public IEnumerable<CreateLicensesRequest_Module> Modules { get; set; }
    }
}
