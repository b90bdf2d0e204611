/*
 * Keeps the player's owned property ids and spotted item ids as lists without duplicates.
 * BuyProperty charges both prices from the property's definition through MoneyModule.Buy and
 * records ownership only when that call returns true. SetPropertyAsOwned records ownership for
 * free, and OffersModule uses it to grant offer prizes. Membership checks are linear scans of the
 * lists.
 */
using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePack.MessagePackObject(false)]
    public class PropertyModuleState
    {
        [MessagePack.Key(0)]
        public List<string> OwnedProperty = new List<string>();
        [MessagePack.Key(1)]
        public List<string> UnlockedLockers = new List<string>();
        [MessagePack.Key(2)]
        public List<string> SpottedItems = new List<string>();
    }

    public class PropertyModule : SharedLogicModule<PropertyModuleState>
    {
        [Dependency]
        private Dictionary<string, PropertyDef> _propertyDefs;

        [Dependency]
        private MoneyModule _moneyModule;

        public bool IsPropertyOwned(string propertyId) => State.OwnedProperty.Contains(propertyId);

        [SharedCommand]
        internal void BuyProperty(string propertyId)
        {
            // Property that is already owned returns before any charge, so buying it twice costs
            // nothing.
            if (IsPropertyOwned(propertyId))
                return;
            // An id missing from the definitions throws here, after the ownership check.
            var def = _propertyDefs[propertyId];
            if (MoneyModule.Buy(null, _moneyModule, def.PriceIngame, def.PriceReal))
                SetPropertyAsOwned(propertyId);
        }

        [SharedCommand]
        internal void SetPropertyAsOwned(string propertyId)
        {
            // Repeating this call is harmless, because the list keeps one entry per id.
            if (IsPropertyOwned(propertyId))
                return;
            State.OwnedProperty.Add(propertyId);
        }

        [SharedCommand]
        internal void SetSpotted(string id)
        {
            // Spotting the same id again leaves the list unchanged.
            if (!State.SpottedItems.Contains(id))
                State.SpottedItems.Add(id);
        }
    }
}

namespace S
{
    [MessagePack.MessagePackObject(false)]
    public class PropertyModule_BuyProperty
    {
        [MessagePack.Key(1)]
        public string propertyId { get; set; }
    }

    [MessagePack.MessagePackObject(false)]
    public class PropertyModule_SetPropertyAsOwned
    {
        [MessagePack.Key(1)]
        public string propertyId { get; set; }
    }

    [MessagePack.MessagePackObject(false)]
    public class PropertyModule_SetSpotted
    {
        [MessagePack.Key(1)]
        public string id { get; set; }
    }
}
