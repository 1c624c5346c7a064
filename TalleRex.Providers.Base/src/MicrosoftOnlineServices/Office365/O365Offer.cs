/*
 * Data contract for an offer with its prices, resource groups and links to prerequisite offers. A
 * static walk lists the prerequisite chains under which an add-on can be bought. The constructor
 * creates empty price and prerequisite lists, so the walk can iterate PrerequisiteOffers on a new
 * offer; ResourceGroups is left null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365Offer
    {
        public O365Offer()
        {
            Prices = new List<O365OfferPrice>();
            PrerequisiteOffersIds = new List<string>();
            PrerequisiteOffers = new List<O365Offer>();
        }

        [DataMember]
        public string OfferId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string OfferUrl { get; set; }

        [DataMember]
        public O365AgreementType LicenseAgreementType { get; set; }

        [DataMember]
        public List<O365OfferPrice> Prices { get; set; }

        [DataMember]
        public List<O365ResourceGroup> ResourceGroups { get; set; }

        [DataMember]
        public bool IsAddOn { get; set; }

        [DataMember]
        public string UnitType { get; set; }

        [DataMember]
        public List<string> PrerequisiteOffersIds { get; set; }

        [DataMember]
        public List<O365Offer> PrerequisiteOffers { get; set; }

        [DataMember]
        public bool IsNotAvailableForPurchase { get; set; }

        /// <summary>
        /// return list for each combinations of prerequisites that can satisfy current offer
        /// </summary>
        public static List<List<O365Offer>> GetPrerequisiteOffersInfo(O365Offer offer)
        {
            var combinationsList = new List<List<O365Offer>>();

            // Only add-ons build chains. Any other offer, or an add-on with no prerequisites,
            // returns an empty list, and the calling level treats that empty list as the end of a
            // chain.
            if (offer.IsAddOn)
            {
                foreach (var prerequisite in offer.PrerequisiteOffers)
                {
                    var nextLevelPrerequisitesList = GetPrerequisiteOffersInfo(prerequisite);

                    if (nextLevelPrerequisitesList.Any())
                    {
                        foreach (var prerequisiteCombination in nextLevelPrerequisitesList)
                        {
                            // The chain starts with this offer, followed by the prerequisite's own
                            // chain, which already begins with that prerequisite.
                            var prerequisitesList = new List<O365Offer> { offer };
                            prerequisitesList.AddRange(prerequisiteCombination);
                            combinationsList.Add(prerequisitesList);
                        }
                    }
                    else
                    {
                        // A prerequisite with no chains of its own ends the chain here.
                        var prerequisitesList = new List<O365Offer> { offer, prerequisite };
                        combinationsList.Add(prerequisitesList);
                    }
                }
            }

            var result = new List<List<O365Offer>>();
            // Shorter chains come first, and a chain is kept only if no kept chain has the same
            // first and last OfferId. Since every chain starts with this offer, this keeps the
            // shortest chain for each final offer. E.g. add-on A needing B and C, where B is an
            // add-on needing C, yields [A,C] and [A,B,C], and [A,B,C] is dropped.
            foreach (var offersList in combinationsList.OrderBy(o => o.Count))
            {
                if (result.All(r => r.First().OfferId != offersList.First().OfferId || r.Last().OfferId != offersList.Last().OfferId))
                    result.Add(offersList);
            }
            
            return result;
        }
    }
}
