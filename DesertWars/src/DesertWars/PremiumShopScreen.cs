/*
 * Shop screen with chest, crystal and premium tabs. Its Start coroutine injects dependencies,
 * hides the three item templates and shows a blocker until the purchaser is initialized. It then
 * fills the premium, hard-money and lootbox containers with clones and adds a click sound to every
 * button. While enabled it answers the money module's out-of-money event with a prompt that leads
 * to the crystals tab. Every frame it shows the crown only while any subscription is active.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityDI;
using DraviBex.SharedLogic;
using DraviBex.SharedLogicClient;
using DraviBex.ServerClientUtils;
using DraviBex.Localization;
using DraviBex.UI;
using DraviBex.SharedLogic.Modules;

namespace DesertWars
{
    public class PremiumShopScreen : TabPanel
    {
        /// <summary>
        /// These tags are looked up in ChestDefs. Their order gives the index (0, 1, 2) passed to
        /// each lootbox item's UpdatePrice.
        /// </summary>
        private static string[] premiumChests = { "chest_golden", "chest_mega", "chest_supreme" };
        //Tabs imeges
        public static string ChestsTab = "Lootboxs_FL"; 
        public static string CrystalsTab = "Crystalls_FL";
        public static string PremiumTab = "Premium_FL";
        //Injection
        [Dependency] private Definitions _definitions;
        [Dependency] private PremiumModule _premiumModule;
        [Dependency] private SharedTime _sharedTime;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private MoneyModule _moneyModule;
        [Dependency] private Gui _gui;
        [Dependency] private LevelInitializer _levelInitializer;
        [Dependency] private AudioMixerSettingsLoader _audioMixer;
        [Dependency] private DesertWarsPurchaser _purchaser;

        [Header("Premium")]
        [SerializeField] private RectTransform _premiumContainer;
        [SerializeField] private PremiumShopItem _premiumItemPrefab;
        [SerializeField] private GameObject _premiumCrown;

        [Header("Hard money")]
        [SerializeField] private RectTransform _hardMoneyContainer;
        [SerializeField] private MoneyShopItem _hardMoneyItemPrefab;

        [Header("Lootboxs")]
        [SerializeField] private RectTransform _lootboxContainer;
        [SerializeField] private LootboxShopItem _lootboxItemPrefab;
        [SerializeField] private GameObject _blocker;

        private bool _isInitialized = false;

        [ContextMenu("TestBlocker")]
        public void TestBlocker()
        {
            _isInitialized = true;
        }

        private IEnumerator Start()
        {
            ContainerHolder.Container.BuildUp(this);

            // The templates are hidden, so clones made from them start inactive too. Each clone is
            // activated explicitly, and it is activated before SetAsBestOffer so that the item's
            // Awake, which hides the badge, has already run.
            _premiumItemPrefab.gameObject.SetActive(false);
            _lootboxItemPrefab.gameObject.SetActive(false);
            _hardMoneyItemPrefab.gameObject.SetActive(false);

            // The purchaser is polled once per frame, and the blocker stays on until it reports
            // ready. There is no timeout.
            while(!_purchaser.IsInitialized())
            {
                _blocker.SetActiveFast(true);
                yield return null;
            }

            _blocker.SetActiveFast(false);

            // Subscribed after initialization; OnEnable subscribes again each later time the
            // screen is shown, since OnDisable unsubscribes.
            _moneyModule.OnOutOfMoney.Subscribe(GoToPremiumShop);

            for (var i = 0; i < _definitions.PremiumPackDefs.Count; i++)
            {
                // Packs whose id contains "test" are left out of the list.
                if (_definitions.PremiumPackDefs[i].Id.Contains("test"))
                    continue;
                var item = Instantiate(_premiumItemPrefab, _premiumContainer, false);
                item.gameObject.SetActive(true);
                item.Def = _definitions.PremiumPackDefs[i];
                // The best offer is chosen by position in the full list, so it is the pack at
                // index 1. If that pack's id contains "test", it is skipped and no pack is marked.
                if (i == 1)
                    item.SetAsBestOffer();
            }

            var cards = 0;
            for (var i = 0; i < _definitions.BankCardsDefs.Count; i++)
            {
                // Only hard-currency cards are listed. Index 2 below counts over the whole
                // BankCardsDefs list, so if entry 2 is not Hard, no card gets the badge.
                if (_definitions.BankCardsDefs[i].MoneyType != MoneyType.Hard)
                    continue;
                var item = Instantiate(_hardMoneyItemPrefab, _hardMoneyContainer, false);
                item.gameObject.SetActive(true);
                item.Def = _definitions.BankCardsDefs[i];
                if (i == 2)
                    item.SetAsBestOffer();
                cards++;
            }

            for (var i = 0; i < premiumChests.Length; i++)
            {
                var shopItem = Instantiate(_lootboxItemPrefab, _lootboxContainer, false);
                shopItem.gameObject.SetActive(true);
                // First throws InvalidOperationException when no chest has the tag. The position i
                // is then handed to the item for its price.
                shopItem.Def = _definitions.ChestDefs.First(d => d.Tag == premiumChests[i]);
                shopItem.UpdatePrice(i);
            }
            
            // This runs after the clones exist, so their buttons are included. The true argument
            // also collects buttons on inactive objects.
            var buttons = GetComponentsInChildren<Button>(true);
            foreach (var b in buttons)
            {
                b.onClick.AddListener(() => MasterAudio.PlaySound("UiClick"));
            }
        }

        void Update()
        {
            // Re-evaluated every frame from the purchaser's subscription state.
            _premiumCrown.SetActive(_purchaser.IsAnySubscriptionActive());
        }

        private void OnEnable()
        {
            // Unity calls OnEnable before Start, and _moneyModule is null until Start injects it,
            // so the first subscription is left to Start. The && also keeps _purchaser from being
            // read while it is still null.
            if (_moneyModule != null && _purchaser.IsInitialized())
                _moneyModule.OnOutOfMoney.Subscribe(GoToPremiumShop);
        }

        private void OnDisable()
        {
            _moneyModule.OnOutOfMoney.Unsubscribe(GoToPremiumShop);
        }

        /// <summary>
        /// moneyType and shortage are not used. The text always names the bank currency, and the
        /// cancel button's action is empty.
        /// </summary>
        private void GoToPremiumShop(MoneyType moneyType, int shortage)
        {
            var def = new GenericMessageBoxDef();
            def.Icon = "message_box_assert";
            def.Description = string.Format(_localizationData.Get("NotEnoughMoney"), _localizationData.Get("bank_real_genetiv"));
            def.ButtonAAction = () =>
            {
            };
            def.ButtonALabel = _localizationData.Get("common_cancel");
            def.ButtonBAction = () =>
            {
                // Closes this screen, then shows a PremiumShopScreen as a dialog and switches it
                // to the crystals tab.
                _gui.Close(gameObject);
                _gui.Show<PremiumShopScreen>(GuiScreenType.Dialog, false).ShowCrystalsScreen();
            };
            def.ButtonBLabel = _localizationData.Get("GoToBank");
            GenericMessageBoxScreen.Show(def);
        }

        public void ShowChestsScreen()
        {
            // These three methods use tabs 0, 1 and 2 of TabPanel. That list must therefore hold
            // at least three entries, in the order chests, crystals, premium.
            ShowTab(tabs[0]);
        }

        public void ShowCrystalsScreen()
        {
            ShowTab(tabs[1]);
        }

        public void ShowPremiumScreen()
        {
            ShowTab(tabs[2]);
        }

        public void Play()
        {
            _levelInitializer.LoadLevel();
        }
    }
}
