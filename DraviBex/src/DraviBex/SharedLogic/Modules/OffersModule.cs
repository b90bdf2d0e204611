/*
 * Keeps each player's list of offers. UpdateOffers adds a state for every defined offer not yet
 * present whose locker is open, and stamps it with the command time. BuyOffer marks one offer used
 * and hands out its property, in-game money and real money prizes. Activity and remaining time
 * come from that stamp plus the definition's duration in seconds. Both definition collections are
 * injected: the list is used for iteration and bank-id search, the dictionary for lookups by offer
 * id, and a missing key throws. Adding and buying each schedule an event carrying the definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class OffersModule : SharedLogicModule<OffersModuleState>
    {
        [GooglePageRef("Offers")]
        [Dependency]
        private List<OfferDef> _offerDefs;

        [Dependency]
        private Dictionary<string, OfferDef> _offerDefsDict;

        [Dependency]
        private LockerModule _lockerModule;

        [Dependency]
        private PropertyModule _propertyModule;

        [Dependency]
        private MoneyModule _moneyModule;

        public ScheduledAction<OfferDef> OnAddedOffer;
        public ScheduledAction<OfferDef> OnBuyOffer;

        public OffersModule()
        {
            OnAddedOffer = new ScheduledAction<OfferDef>(ScheduledActionCaller);
            OnBuyOffer = new ScheduledAction<OfferDef>(ScheduledActionCaller);
        }

        [SharedCommand]
        internal void UpdateOffers()
        {
            foreach (var offerDef in _offerDefs)
            {
                if (State.Offers.Any(x => x.OfferId == offerDef.Id))
                    continue;

                // A locked offer is skipped for now and can be added on a later call once its
                // locker opens.
                if (_lockerModule.IsLocked(offerDef.LockerId))
                    continue;

                State.Offers.Add(new OfferState
                {
                    OfferId = offerDef.Id,
                    AddTimestamp = CommandTimestamp.Ticks,
                    Used = 0
                });
                OnAddedOffer.Schedule(offerDef);
            }
        }

        /// <summary>
        /// Goes negative once the offer has expired: added at T with DurationSeconds 3600 and
        /// checked at T+2h, it returns -1h. It throws if the offer id has no definition.
        /// </summary>
        public TimeSpan RemainTime(OfferState offerState, DateTime now)
        {
            var offerDef = _offerDefsDict[offerState.OfferId];
            var duration = TimeSpan.FromSeconds(offerDef.DurationSeconds);
            var addTime = new DateTime(offerState.AddTimestamp);
            var endTime = addTime + duration;
            return endTime - now;
        }

        public List<OfferState> ActiveOffers(DateTime time)
        {
            var offers = this.CloneMessagePackObject<List<OfferState>>(State.Offers);
            // IsOfferActive looks the state up again by id, so each candidate is judged by the
            // state stored in the module.
            return offers.Where(x => IsOfferActive(x.OfferId, time)).ToList();
        }

        public OfferState ShortestOffer(DateTime time)
        {
            var activeOffers = ActiveOffers(time);
            // Ascending order puts the offer ending soonest first, and the result is null when no
            // offer is active.
            return activeOffers.OrderBy(x => RemainTime(x, time)).FirstOrDefault();
        }

        public bool IsOfferActive(string offerId, DateTime dateTime)
        {
            // The definition lookup runs before the state check, so an unknown id throws even when
            // no state exists.
            var offerDef = _offerDefsDict[offerId];
            var offerState = State.Offers.FirstOrDefault(x => x.OfferId == offerId);
            if (offerState == null)
                return false;

            // A bought offer is inactive no matter how much time remains.
            if (offerState.Used != 0)
                return false;

            var duration = TimeSpan.FromSeconds(offerDef.DurationSeconds);
            var addTime = new DateTime(offerState.AddTimestamp);
            var endTime = addTime + duration;
            // The end instant itself already counts as expired.
            return dateTime < endTime;
        }

        [SharedCommand]
        internal void BuyOffer(string offerBankId)
        {
            // If several definitions share a bank id, the first one in list order is used.
            var offerDef = _offerDefs.FirstOrDefault(x => x.BankId == offerBankId);
            if (offerDef == null)
                throw new Exception("Can't find offerDef with bank id = " + offerBankId);

            var offerState = State.Offers.FirstOrDefault(x => x.OfferId == offerDef.Id);
            if (offerState == null)
                throw new Exception("Can't find offerState with id = " + offerDef.Id);

            // A second purchase is rejected before any prize is granted, so prizes are not handed
            // out twice.
            if (offerState.Used != 0)
                throw new Exception("Offer with id = " + offerDef.Id + " is already used");

            offerState.Used++;

            // Empty or null prize slots are skipped, and SetPropertyAsOwned ignores property that
            // is already owned.
            if (!string.IsNullOrEmpty(offerDef.Property1Prize))
                _propertyModule.SetPropertyAsOwned(offerDef.Property1Prize);

            if (!string.IsNullOrEmpty(offerDef.Property2Prize))
                _propertyModule.SetPropertyAsOwned(offerDef.Property2Prize);

            if (!string.IsNullOrEmpty(offerDef.Property3Prize))
                _propertyModule.SetPropertyAsOwned(offerDef.Property3Prize);

            if (!string.IsNullOrEmpty(offerDef.Property4Prize))
                _propertyModule.SetPropertyAsOwned(offerDef.Property4Prize);

            // Both money prizes are added every time, including a value of zero.
            _moneyModule.AddIngame(offerDef.IngamePrize);
            _moneyModule.AddReal(offerDef.RealPrize);

            OnBuyOffer.Schedule(offerDef);
        }
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class OffersModule_UpdateOffers
    {
    }

    [MessagePackObject(false)]
    public class OffersModule_BuyOffer
    {
        /// <summary>
        /// Carries BuyOffer's single parameter under key 1.
        /// </summary>
        [Key(1)]
        public string offerBankId { get; set; }
    }
}
