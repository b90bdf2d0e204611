using System;
using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;
using DraviBex.Utils;

#if SERVER && !CLIENT
#endif

namespace DraviBex.SharedLogic
{
    [Serializable]
    public class PremiumShopTestDefinitions
    {
        [GooglePageRef("DailyRewards")]
        public List<PremiumShopItemDef> PremiumShopDefs;
        public Dictionary<string, PremiumShopItemDef> PremiumShopDefDict = new Dictionary<string, PremiumShopItemDef>();
        
        public void OnAfterDeserialize()
        {
            PremiumShopDefDict.Clear();
            for (int i = 0; PremiumShopDefs != null && i < PremiumShopDefs.Count; i++)
            {
                var def = PremiumShopDefs[i];
                PremiumShopDefDict.Add(def.Id, def);
            }
        }
    }
}
