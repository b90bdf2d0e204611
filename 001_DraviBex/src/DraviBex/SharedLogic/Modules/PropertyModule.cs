using System.Collections.Generic;
using DraviBex.Analytics;
using DraviBex.ServerShared;
using DraviBex.ServerShared.AutoLogic;
using DraviBex.SharedLogicBase;
using DraviBex.UserSpecific;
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
