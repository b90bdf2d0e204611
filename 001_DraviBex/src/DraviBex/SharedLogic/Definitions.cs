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
        [GooglePageRef("BattleRevenues")] public List<BattleRevenueDef> BattleRevenueDefs = new List<BattleRevenueDef>();
        public Dictionary<string, BattleRevenueDef> BattleRevenueDefDict = new Dictionary<string, BattleRevenueDef>();
        [GooglePageRef("Cars")] public List<CarDef> CarDefs = new List<CarDef>();
        public Dictionary<string, CarDef> CarDefDict = new Dictionary<string, CarDef>();
        [GooglePageRef("CarUpgrades")] public List<CarUpgradeDef> CarUpgradeDefs = new List<CarUpgradeDef>();
        public Dictionary<string, CarUpgradeDef> CarUpgradeDefDict = new Dictionary<string, CarUpgradeDef>();
        [GooglePageRef("BotPresets")] public List<BotPreset> BotPresets = new List<BotPreset>();
        [GooglePageRef("ChestRewards")] public List<ChestsRewardDef> ChestsRewardDefs = new List<ChestsRewardDef>();
        public Dictionary<string, ChestsRewardDef> ChestsRewardDefDict = new Dictionary<string, ChestsRewardDef>();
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
        [GooglePageRef("PremiumShopClaims")] public List<PremiumShopClaimDef> PremiumShopClaimDefs = new List<PremiumShopClaimDef>();
        [GooglePageRef("Property")] public List<PropertyDef> PropertyDefs = new List<PropertyDef>();
        public Dictionary<string, PropertyDef> PropertyDefDict = new Dictionary<string, PropertyDef>();
        [GooglePageRef("Quests")] public List<QuestDef> QuestDefs = new List<QuestDef>();
        public Dictionary<string, QuestDef> QuestDefDict = new Dictionary<string, QuestDef>();
        [GooglePageRef("Weapons")] public List<WeaponDef> WeaponDefs = new List<WeaponDef>();
        public Dictionary<string, WeaponDef> WeaponDefDict = new Dictionary<string, WeaponDef>();
        [GooglePageRef("WeaponUpgrades")] public List<WeaponUpgradeDef> WeaponUpgradeDefs = new List<WeaponUpgradeDef>();
        public Dictionary<string, WeaponUpgradeDef> WeaponUpgradeDefDict = new Dictionary<string, WeaponUpgradeDef>();
        
        public Definitions()
        {
        }

        public void OnAfterDeserialize()
        {
            BattleRevenueDefDict.Clear();
            for (int i = 0; i < BattleRevenueDefs.Count; i++)
            {
                var obj = BattleRevenueDefs[i];
                BattleRevenueDefDict.Add(obj.Id, obj);
            }
            CarDefDict.Clear();
            for (int i = 0; i < CarDefs.Count; i++)
            {
                var obj = CarDefs[i];
                CarDefDict.Add(obj.Id, obj);
            }
            CarUpgradeDefDict.Clear();
            for (int i = 0; i < CarUpgradeDefs.Count; i++)
            {
                var obj = CarUpgradeDefs[i];
                CarUpgradeDefDict.Add(obj.Id, obj);
            }
            ChestsRewardDefDict.Clear();
            for (int i = 0; i < ChestsRewardDefs.Count; i++)
            {
                var obj = ChestsRewardDefs[i];
                ChestsRewardDefDict.Add(obj.Id, obj);
            }
            ChestDefDict.Clear();
            for (int i = 0; i < ChestDefs.Count; i++)
            {
                var obj = ChestDefs[i];
                ChestDefDict.Add(obj.Id, obj);
            }
            ChestOrderDefDict.Clear();
            for (int i = 0; i < ChestOrderDefs.Count; i++)
            {
                var obj = ChestOrderDefs[i];
                ChestOrderDefDict.Add(obj.Id, obj);
            }
            KingChestOrderDefDict.Clear();
            for (int i = 0; i < KingChestOrderDefs.Count; i++)
            {
                var obj = KingChestOrderDefs[i];
                KingChestOrderDefDict.Add(obj.Id, obj);
            }
            RevenueDefDict.Clear();
            for (int i = 0; i < RevenueDefs.Count; i++)
            {
                var obj = RevenueDefs[i];
                RevenueDefDict.Add(obj.Id, obj);
            }
            BankCardsDefDict.Clear();
            for (int i = 0; i < BankCardsDefs.Count; i++)
            {
                var obj = BankCardsDefs[i];
                BankCardsDefDict.Add(obj.Id, obj);
            }
            PremiumPackDefDict.Clear();
            for (int i = 0; i < PremiumPackDefs.Count; i++)
            {
                var obj = PremiumPackDefs[i];
                PremiumPackDefDict.Add(obj.Id, obj);
            }
            LockerDefDict.Clear();
            for (int i = 0; i < LockerDefs.Count; i++)
            {
                var obj = LockerDefs[i];
                LockerDefDict.Add(obj.Id, obj);
            }
            ExperienceDefDict.Clear();
            for (int i = 0; i < ExperienceDefs.Count; i++)
            {
                var obj = ExperienceDefs[i];
                ExperienceDefDict.Add(obj.Id, obj);
            }
            OfferDefDict.Clear();
            for (int i = 0; i < OfferDefs.Count; i++)
            {
                var obj = OfferDefs[i];
                OfferDefDict.Add(obj.Id, obj);
            }
            LeaderboardLeagueDict.Clear();
            for (int i = 0; i < LeaderboardLeagues.Count; i++)
            {
                var obj = LeaderboardLeagues[i];
                LeaderboardLeagueDict.Add(obj.Id, obj);
            }
            PremiumShopItemDefDict.Clear();
            for (int i = 0; i < PremiumShopItemDefs.Count; i++)
            {
                var obj = PremiumShopItemDefs[i];
                PremiumShopItemDefDict.Add(obj.Id, obj);
            }
            PropertyDefDict.Clear();
            for (int i = 0; i < PropertyDefs.Count; i++)
            {
                var obj = PropertyDefs[i];
                PropertyDefDict.Add(obj.Id, obj);
            }
            QuestDefDict.Clear();
            for (int i = 0; i < QuestDefs.Count; i++)
            {
                var obj = QuestDefs[i];
                QuestDefDict.Add(obj.Id, obj);
            }
            WeaponDefDict.Clear();
            for (int i = 0; i < WeaponDefs.Count; i++)
            {
                var obj = WeaponDefs[i];
                WeaponDefDict.Add(obj.Id, obj);
            }
            WeaponUpgradeDefDict.Clear();
            for (int i = 0; i < WeaponUpgradeDefs.Count; i++)
            {
                var obj = WeaponUpgradeDefs[i];
                WeaponUpgradeDefDict.Add(obj.Id, obj);
            }
        }
    }
}
