/*
 * Serialized list of per-player offer states, to which UpdateOffers adds at most one per offer id.
 */
using System.Collections.Generic;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class OffersModuleState
    {
        [Key(0)]
        public List<OfferState> Offers = new List<OfferState>();
    }
}
