/*
 * Static helpers shared by the upgrade screens. They resolve an upgrade's item icon and localized
 * name through the car or weapon definition tables. They also raise at most one item-unlock
 * notification per call, using PlayerPrefs flags keyed by item id to skip items already handled.
 * Upgrade types other than Car and Weapon throw ArgumentOutOfRangeException.
 */
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using UnityEngine;

namespace DesertWars
{
    public class UpgradeUtils
    {
        public static Sprite GetItemIcon(UpgradeDef upgradeDef, SpritesDatabase spritesDatabase, Definitions definitions)
        {
            switch (upgradeDef.UpgradeType)
            {
                case UpgradeType.Car:
                    // Indexing the dictionary throws KeyNotFoundException if the ItemId has no car
                    // definition; the weapon branch behaves the same way.
                    var carDef = definitions.CarDefDict[upgradeDef.ItemId];
                    return spritesDatabase.GetSprite(carDef.Icon);
                case UpgradeType.Weapon:
                    var weaponDef = definitions.WeaponDefDict[upgradeDef.ItemId];
                    return spritesDatabase.GetSprite(weaponDef.Icon);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public static string GetItemName(UpgradeDef upgradeDef, LocalizationData localizationData, Definitions definitions)
        {
            switch (upgradeDef.UpgradeType)
            {
                case UpgradeType.Car:
                    var carDef = definitions.CarDefDict[upgradeDef.ItemId];
                    return localizationData.Get(carDef.Name);
                case UpgradeType.Weapon:
                    var weaponDef = definitions.WeaponDefDict[upgradeDef.ItemId];
                    return localizationData.Get(weaponDef.Name);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public static void CheckItemsForUnlock(DraviBex.SharedLogicBase.ISharedLogicModule module, DesertWarsNotificationsManager notificationsManager)
        {
            // Uses an exact type match, so only a CarsModule instance takes the car branch. Any
            // other module is cast to WeaponsModule.
            var itemIds = module.GetType() == typeof(DraviBex.SharedLogic.Modules.CarsModule)
                ? ((DraviBex.SharedLogic.Modules.CarsModule)module).HasCarReadyForUnlock()
                : ((DraviBex.SharedLogic.Modules.WeaponsModule)module).HasWeaponReadyForUnlock();
            var isNotificationShown = false;

            for (int i = 0; i < itemIds.Length; i++)
            {
                // Items already flagged in PlayerPrefs are skipped.
                if (PlayerPrefsExtended.GetBool($"ITEM_UNLOCK_SHOWN_{itemIds[i]}")) continue;
                // Only the first unflagged item gets a notification, and every later unflagged
                // item is just flagged. For example, with ids [5, 7, 9] and 5 already flagged, 7
                // is notified and 9 is flagged. The notified item is not flagged here.
                if (isNotificationShown)
                {
                    PlayerPrefsExtended.SetBool($"ITEM_UNLOCK_SHOWN_{itemIds[i]}", true);
                }
                else
                {
                    notificationsManager.AddNotification(NotificationType.ItemUnlock, itemIds[i]);
                    isNotificationShown = true;
                }
            }
        }
        
    }
}
