/*
 * Describes a purchasable offer with prices, resource groups, an add-on flag and its prerequisite
 * offers, and works out the prerequisite chains an add-on needs. The constructor starts the price
 * list and both prerequisite lists empty so the recursive walk can iterate them, while
 * ResourceGroups stays null until assigned. PrerequisiteOffersIds and PrerequisiteOffers are
 * separate lists, and nothing here keeps them in step.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365Offer
    {
        public O365Offer()
        {
            Prices = new List<O365OfferPrice>();
            PrerequisiteOffersIds = new List<string>();
            PrerequisiteOffers = new List<O365Offer>();
        }

        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        public string OfferUrl { get; set; }

        public O365AgreementType LicenseAgreementType { get; set; }
        public List<O365OfferPrice> Prices { get; set; }
        public List<O365ResourceGroup> ResourceGroups { get; set; }

        public bool IsAddOn { get; set; }
        public string UnitType { get; set; }
        public List<string> PrerequisiteOffersIds { get; set; }
        public List<O365Offer> PrerequisiteOffers { get; set; }

        public bool IsNotAvailableForPurchase { get; set; }

        /// <summary>
        /// Returns chains that start at the given offer and step through add-on prerequisites until
        /// one whose own call yields no chain, such as a non-add-on; an offer that is not an add-on
        /// gets an empty list.
        /// </summary>
        public static List<List<O365Offer>> GetPrerequisiteOffersInfo(O365Offer offer)
        {
            List<List<O365Offer>> prereqOffersIfno = new List<List<O365Offer>>();

            if (offer.IsAddOn)
            {
                foreach (O365Offer prerequisiteOffer in offer.PrerequisiteOffers)
                {
                    var r = GetPrerequisiteOffersInfo(prerequisiteOffer);
                    // Prepending this offer to each chain of the prerequisite adds one level; when
                    // the prerequisite yields none, the pair of offer and prerequisite is itself a
                    // chain.
                    if (r.Any())
                    {
                        foreach (var offers in r)
                        {
                            var list = new List<O365Offer> { offer };
                            list.AddRange(offers);
                            prereqOffersIfno.Add(list);
                        }
                    }
                    else
                    {
                        var list = new List<O365Offer> { offer, prerequisiteOffer };
                        prereqOffersIfno.Add(list);
                    }
                }
            }

            var result = new List<List<O365Offer>>();
            // Shorter chains come first, and a chain is dropped when a kept one has the same first
            // and last OfferId. Example: A needs B, which needs base C, and A also needs C;
            // candidates [A,B,C] and [A,C] reduce to [A,C].
            foreach (var offersList in prereqOffersIfno.OrderBy(o => o.Count))
            {
                if (result.All(r => r.First().OfferId != offersList.First().OfferId
                                    || r.Last().OfferId != offersList.Last().OfferId))
                {
                    result.Add(offersList);
                }

            }

            return result;
        }
    }
}
