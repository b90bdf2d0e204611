/*
 * Turns chest reward definitions into display data for the chest UI. Awake fills the sprite
 * database, localization and definitions from the shared container, so it must run before
 * GetRewardVisualData is called. GetRewardVisualData then picks an icon, a localized name, texts
 * and a background tint based on the reward's item type string.
 */
using System.Globalization;
using DraviBex.SharedLogic;
using DraviBex.UI.Loot;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;

namespace DesertWars
{
    public class ChestsDesertWarsAdapter : MonoBehaviour, IChestsConcreteGameInterface
    {

        
        [Dependency] private SpritesDatabase _spritesDatabase;
        [Dependency] private DraviBex.Localization.LocalizationData _localizationData;
        
        [Dependency] private Definitions _definitions;

        [SerializeField] private Sprite _testItemSprite;

        [SerializeField] private Sprite _softIcon;
        [SerializeField] private Sprite _hardIcon;

        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }





        /// <summary>
        /// "ingame" and "real" rewards show the serialized soft or hard icon and put the amount,
        /// formatted with the invariant culture, in Description. "weapon" rewards look up the
        /// weapon definition by ItemId to find the icon sprite. They show a one-based level instead
        /// of a description, so Tier 0 displays "Reward lvl: 1".
        /// </summary>
        public ChestsRewardVisualData GetRewardVisualData(ChestsRewardDef chestsRewardDef)
        {
            // Translucent white at alpha 0.3 is the default. The weapon branch swaps it for an
            // orange tint with the same alpha.
            var bgColor = new Color(1f, 1f, 1f, 0.3f);
            
            switch (chestsRewardDef.ItemType)
            {
                case "ingame":
                    return new ChestsRewardVisualData()
                    {
                        Icon = _softIcon,
                        Name = _localizationData.Get("Gold"),
                        Description = chestsRewardDef.Amount.ToString(CultureInfo.InvariantCulture),
                        BackgroundColor = bgColor
                    };
                case "real":
                    return new ChestsRewardVisualData()
                    {
                        Icon = _hardIcon,
                        Name = _localizationData.Get("Crystal Packs"),
                        Description = chestsRewardDef.Amount.ToString(CultureInfo.InvariantCulture),
                        BackgroundColor = bgColor
                    };
                case "weapon":
                    var def = _definitions.WeaponDefDict[chestsRewardDef.ItemId];
                    Sprite icon = _spritesDatabase.GetSprite(def.Icon);
                    bgColor = new Color(1, 0.5f, 0.25f, 0.3f);
                    
                    return new ChestsRewardVisualData()
                    {
                        Icon = icon,
                        Name = _localizationData.Get(chestsRewardDef.ItemId),
                        RewardLevelString = "Reward lvl: " + (chestsRewardDef.Tier+1),
                        BackgroundColor = bgColor
                    };
            }
            
            // Any other item type falls through to here. It uses the test sprite, the raw Id as
            // the name, the definition's own Description and the numeric Amount. No background
            // colour is set in this branch.
            return new ChestsRewardVisualData()
            {
                Icon = _testItemSprite,
                Amount = chestsRewardDef.Amount,
                Name = chestsRewardDef.Id,
                Description = chestsRewardDef.Description
            };
        }
      



    }
}
