/*
 * Holds every game definition table as a public list, each tagged with the name of the sheet page
 * it comes from, and most lists have a matching dictionary keyed by Id. The dictionaries are not
 * filled when the lists are; OnAfterDeserialize rebuilds them, so lookups by Id only see what the
 * lists held at its last call. BotPresets, ChestsRewardPoolDefs, ChestsRewardPoolListDefs and
 * PremiumShopClaimDefs have no dictionary and can only be searched through their lists. A new
 * table needs its list, its dictionary and its rebuild block in OnAfterDeserialize, or Id lookups
 * on it stay empty.
 */
namespace DraviBex.SharedLogic
{
    using System;
    using System.Collections.Generic;
    using DraviBex.Serialization;
    using DraviBex.SharedLogic.Modules;
    using SharedLogicBase.Sources;
    using UnityEngine;

    [Serializable]
    public class Definitions : IGameDefinitions
    {
        /// <summary>
        /// Each list is filled from the page its attribute names, and the dictionary below it is
        /// only an index over that list.
        /// </summary>
        [GooglePageRef("BattleRevenues")] public List<BattleRevenueDef> BattleRevenueDefs = new List<BattleRevenueDef>();
        /// <summary>
        /// Holds the same objects as the list above, keyed by Id; it is empty until
        /// OnAfterDeserialize runs.
        /// </summary>
        public Dictionary<string, BattleRevenueDef> BattleRevenueDefDict = new Dictionary<string, BattleRevenueDef>();
        [GooglePageRef("Cars")] public List<CarDef> CarDefs = new List<CarDef>();
        public Dictionary<string, CarDef> CarDefDict = new Dictionary<string, CarDef>();
        [GooglePageRef("CarUpgrades")] public List<CarUpgradeDef> CarUpgradeDefs = new List<CarUpgradeDef>();
        public Dictionary<string, CarUpgradeDef> CarUpgradeDefDict = new Dictionary<string, CarUpgradeDef>();
        /// <summary>
        /// There is no Id index for bot presets, so callers walk this list.
        /// </summary>
        [GooglePageRef("BotPresets")] public List<BotPreset> BotPresets = new List<BotPreset>();
        [GooglePageRef("ChestRewards")] public List<ChestsRewardDef> ChestsRewardDefs = new List<ChestsRewardDef>();
        public Dictionary<string, ChestsRewardDef> ChestsRewardDefDict = new Dictionary<string, ChestsRewardDef>();
        /// <summary>
        /// These pool rows are not indexed by Id and are only reachable through the list.
        /// </summary>
        [GooglePageRef("ChestRewardsPool")] public List<ChestsRewardPoolDef> ChestsRewardPoolDefs = new List<ChestsRewardPoolDef>();
        [GooglePageRef("Chests")] public List<ChestDef> ChestDefs = new List<ChestDef>();
        public Dictionary<string, ChestDef> ChestDefDict = new Dictionary<string, ChestDef>();
        [GooglePageRef("ChestRewardsPoolList")] public List<ChestsRewardPoolListDef> ChestsRewardPoolListDefs = new List<ChestsRewardPoolListDef>();
        [GooglePageRef("ChestsOrder")] public List<ChestOrderDef> ChestOrderDefs = new List<ChestOrderDef>();
        public Dictionary<string, ChestOrderDef> ChestOrderDefDict = new Dictionary<string, ChestOrderDef>();
        [GooglePageRef("KingChestsOrder")] public List<KingChestOrderDef> KingChestOrderDefs = new List<KingChestOrderDef>();
        public Dictionary<string, KingChestOrderDef> KingChestOrderDefDict = new Dictionary<string, KingChestOrderDef>();
        [GooglePageRef("Revenues")] public List<RevenueDef> RevenueDefs = new List<RevenueDef>();
        public Dictionary<string, RevenueDef> RevenueDefDict = new Dictionary<string, RevenueDef>();
        [GooglePageRef("BankCardsDefs")] public List<BankCardsDef> BankCardsDefs = new List<BankCardsDef>();
        public Dictionary<string, BankCardsDef> BankCardsDefDict = new Dictionary<string, BankCardsDef>();
        [GooglePageRef("Premium")] public List<PremiumPackDef> PremiumPackDefs = new List<PremiumPackDef>();
        public Dictionary<string, PremiumPackDef> PremiumPackDefDict = new Dictionary<string, PremiumPackDef>();

        [GooglePageRef("Lockers")] public List<LockerDef> LockerDefs = new List<LockerDef>();
        public Dictionary<string, LockerDef> LockerDefDict = new Dictionary<string, LockerDef>();
        [GooglePageRef("Experience")] public List<ExperienceDef> ExperienceDefs = new List<ExperienceDef>();
        public Dictionary<string, ExperienceDef> ExperienceDefDict = new Dictionary<string, ExperienceDef>();
        [GooglePageRef("Offers")] public List<OfferDef> OfferDefs = new List<OfferDef>();
        public Dictionary<string, OfferDef> OfferDefDict = new Dictionary<string, OfferDef>();
        [GooglePageRef("LeaderboardLeagues")] public List<LeaderboardLeague> LeaderboardLeagues = new List<LeaderboardLeague>();
        public Dictionary<string, LeaderboardLeague> LeaderboardLeagueDict = new Dictionary<string, LeaderboardLeague>();
        [GooglePageRef("PremiumShopItems")] public List<PremiumShopItemDef> PremiumShopItemDefs = new List<PremiumShopItemDef>();
        public Dictionary<string, PremiumShopItemDef> PremiumShopItemDefDict = new Dictionary<string, PremiumShopItemDef>();
        /// <summary>
        /// Claim rows get no dictionary and are not rebuilt in OnAfterDeserialize.
        /// </summary>
        [GooglePageRef("PremiumShopClaims")] public List<PremiumShopClaimDef> PremiumShopClaimDefs = new List<PremiumShopClaimDef>();
        [GooglePageRef("Property")] public List<PropertyDef> PropertyDefs = new List<PropertyDef>();
        public Dictionary<string, PropertyDef> PropertyDefDict = new Dictionary<string, PropertyDef>();
        [GooglePageRef("Quests")] public List<QuestDef> QuestDefs = new List<QuestDef>();
        public Dictionary<string, QuestDef> QuestDefDict = new Dictionary<string, QuestDef>();
        [GooglePageRef("Weapons")] public List<WeaponDef> WeaponDefs = new List<WeaponDef>();
        public Dictionary<string, WeaponDef> WeaponDefDict = new Dictionary<string, WeaponDef>();
        [GooglePageRef("WeaponUpgrades")] public List<WeaponUpgradeDef> WeaponUpgradeDefs = new List<WeaponUpgradeDef>();
        public Dictionary<string, WeaponUpgradeDef> WeaponUpgradeDefDict = new Dictionary<string, WeaponUpgradeDef>();
        
        /// <summary>
        /// Field initializers already give every collection an empty instance, so a fresh object
        /// has empty lists and dictionaries and OnAfterDeserialize on it leaves each dictionary
        /// empty.
        /// </summary>
        public Definitions()
        {
        }

        /// <summary>
        /// Rebuilds each Id dictionary from its list, one table after another, in the order the
        /// fields are declared.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Each dictionary is cleared just before its own rebuild, so calling this again after
            // the lists change does not throw on Ids added by an earlier call.
            BattleRevenueDefDict.Clear();
            for (int i = 0; i < BattleRevenueDefs.Count; i++)
            {
                var def = BattleRevenueDefs[i];
                // Add throws on a duplicate or null Id; with two rows sharing Id "a", the
                // exception stops the method here and every later dictionary keeps its contents
                // from the previous call.
                BattleRevenueDefDict.Add(def.Id, def);
            }
            CarDefDict.Clear();
            for (int i = 0; i < CarDefs.Count; i++)
            {
                var def = CarDefs[i];
                // A car is found in CarDefDict by the Id it inherits from BaseItem.
                CarDefDict.Add(def.Id, def);
            }
            CarUpgradeDefDict.Clear();
            for (int i = 0; i < CarUpgradeDefs.Count; i++)
            {
                var def = CarUpgradeDefs[i];
                CarUpgradeDefDict.Add(def.Id, def);
            }
            ChestsRewardDefDict.Clear();
            for (int i = 0; i < ChestsRewardDefs.Count; i++)
            {
                var def = ChestsRewardDefs[i];
                ChestsRewardDefDict.Add(def.Id, def);
            }
            ChestDefDict.Clear();
            for (int i = 0; i < ChestDefs.Count; i++)
            {
                var def = ChestDefs[i];
                ChestDefDict.Add(def.Id, def);
            }
            ChestOrderDefDict.Clear();
            for (int i = 0; i < ChestOrderDefs.Count; i++)
            {
                var def = ChestOrderDefs[i];
                ChestOrderDefDict.Add(def.Id, def);
            }
            KingChestOrderDefDict.Clear();
            for (int i = 0; i < KingChestOrderDefs.Count; i++)
            {
                var def = KingChestOrderDefs[i];
                KingChestOrderDefDict.Add(def.Id, def);
            }
            RevenueDefDict.Clear();
            for (int i = 0; i < RevenueDefs.Count; i++)
            {
                var def = RevenueDefs[i];
                RevenueDefDict.Add(def.Id, def);
            }
            BankCardsDefDict.Clear();
            for (int i = 0; i < BankCardsDefs.Count; i++)
            {
                var def = BankCardsDefs[i];
                BankCardsDefDict.Add(def.Id, def);
            }
            PremiumPackDefDict.Clear();
            for (int i = 0; i < PremiumPackDefs.Count; i++)
            {
                var def = PremiumPackDefs[i];
                PremiumPackDefDict.Add(def.Id, def);
            }
            LockerDefDict.Clear();
            for (int i = 0; i < LockerDefs.Count; i++)
            {
                var def = LockerDefs[i];
                LockerDefDict.Add(def.Id, def);
            }
            ExperienceDefDict.Clear();
            for (int i = 0; i < ExperienceDefs.Count; i++)
            {
                var def = ExperienceDefs[i];
                ExperienceDefDict.Add(def.Id, def);
            }
            OfferDefDict.Clear();
            for (int i = 0; i < OfferDefs.Count; i++)
            {
                var def = OfferDefs[i];
                OfferDefDict.Add(def.Id, def);
            }
            LeaderboardLeagueDict.Clear();
            for (int i = 0; i < LeaderboardLeagues.Count; i++)
            {
                var def = LeaderboardLeagues[i];
                // Leagues are indexed by their own Id field in the same way as the definition
                // rows.
                LeaderboardLeagueDict.Add(def.Id, def);
            }
            PremiumShopItemDefDict.Clear();
            for (int i = 0; i < PremiumShopItemDefs.Count; i++)
            {
                var def = PremiumShopItemDefs[i];
                PremiumShopItemDefDict.Add(def.Id, def);
            }
            PropertyDefDict.Clear();
            for (int i = 0; i < PropertyDefs.Count; i++)
            {
                var def = PropertyDefs[i];
                PropertyDefDict.Add(def.Id, def);
            }
            QuestDefDict.Clear();
            for (int i = 0; i < QuestDefs.Count; i++)
            {
                var def = QuestDefs[i];
                QuestDefDict.Add(def.Id, def);
            }
            WeaponDefDict.Clear();
            for (int i = 0; i < WeaponDefs.Count; i++)
            {
                var def = WeaponDefs[i];
                WeaponDefDict.Add(def.Id, def);
            }
            WeaponUpgradeDefDict.Clear();
            for (int i = 0; i < WeaponUpgradeDefs.Count; i++)
            {
                var def = WeaponUpgradeDefs[i];
                // This is the last rebuild; nothing here cross-checks ids between tables, such as
                // a car's DefaultMainWeapon against WeaponDefDict.
                WeaponUpgradeDefDict.Add(def.Id, def);
            }
        }
    }
}
