/*
 * Base for one premium shop entry. On Awake it injects its dependencies, hides the best-offer
 * badge and adds a click sound to every button on the object or its children, inactive ones
 * included. It also hooks the UpdatePrice and UpdateView overrides to the product-load and
 * locale-change events, and OnDestroy removes those hooks.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityDI;
using DraviBex.SharedLogic;
using DraviBex.SharedLogicClient;
using DraviBex.ServerClientUtils;
using DraviBex.Localization;
using DraviBex.UI;
using DraviBex.SharedLogic.Modules;

namespace DesertWars
{
    public class PremiumShopItemBase : MonoBehaviour
    {
        //Injection
        [Dependency]
        protected DesertWarsPurchaser _purchaser;
        [Dependency]
        protected PremiumModule _premiumModule;
        [Dependency]
        protected SpritesDatabase _spritesDatabase;
        [Dependency]
        protected LocalizationData _loc;
        [Dependency]
        protected Rarity _rarity;

        [SerializeField]
        protected bool _clickable = true;
        [SerializeField]
        protected TextMeshProUGUI Name;
        [SerializeField]
        protected TextMeshProUGUI Price;
        [SerializeField]
        protected Image Icon;
        [SerializeField]
        protected GameObject _bestOffer;


        private void Awake()
        {
            // Injection must come first, because the subscriptions below dereference _purchaser
            // and _loc, which stay null until BuildUp fills them.
            ContainerHolder.Container.BuildUp(this);
            _purchaser.OnProductsLoaded += UpdatePrice;
            _loc.OnChangeLocale += UpdateView;
            _bestOffer.SetActive(false);

            var buttons = GetComponentsInChildren<Button>(true);
            foreach (var b in buttons)
            {
                b.onClick.AddListener(() => MasterAudio.PlaySound("UiClick"));
            }
        }

        private void OnDestroy()
        {
            _purchaser.OnProductsLoaded -= UpdatePrice;
            _loc.OnChangeLocale -= UpdateView;
        }

        /// <summary>
        /// These hooks are empty here. Subclasses override them to refresh the price once products
        /// load and the labels once the locale changes.
        /// </summary>
        protected virtual void UpdatePrice()
        {
        }

        protected virtual void UpdateView()
        {
        }

        public virtual void OnClickBuy()
        {
        }

        /// <summary>
        /// Call this only after the item's Awake has run, because Awake hides the badge. The shop
        /// screen activates each clone before calling this, so the badge stays visible.
        /// </summary>
        public void SetAsBestOffer()
        {
            _bestOffer.SetActive(true);
        }
    }
}
