/*
 * Serializable definition of one offer: its ids, display strings, active duration, and the prizes
 * that OffersModule.BuyOffer grants.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class OfferDef
    {
        public string Id;              // Unique offer id. Used for serialization! Don't rename!
        public string OfferCardName;
        public string Icon;
        public string Icon2;
        public string Name;
        /// <summary>
        /// Seconds after the offer is added before OffersModule stops treating it as active.
        /// </summary>
        public int DurationSeconds;
        /// <summary>
        /// BuyOffer finds the offer by this id, not by Id.
        /// </summary>
        public string BankId;
        public string LockerId;
        public string Property1Prize;
        public string Property2Prize;
        public string Property3Prize;
        public string Property4Prize;
        public int IngamePrize;
        public int RealPrize;
        public int Discount;
    }
}
