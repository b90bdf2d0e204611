/*
 * End-of-battle results screen. Each time it is enabled, it reads the battle results and the
 * active car. It then fills in the statistics, the revenue figures, the stars and the victory or
 * defeat caption, and lays out the premium and non-premium reward blocks. A premium purchase made
 * while the screen is active refreshes that layout one frame later and requests the premium bonus.
 * Close shuts the screen, tries to open the premium chest and shows its rewards in a popup, then
 * clears the stored results.
 */
using System;
using System.Collections;
using System.Globalization;
using DraviBex.UI;
using DraviBex.SharedLogic.Modules;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogicClient;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using S;
using DarkTonic.MasterAudio;

namespace DesertWars
{
    public class ResultsScreen : MonoBehaviour
    {
        [Header("Statistics block")]
        [SerializeField]
        private Text _destroyed;
        [SerializeField]
        private Text _damage;
        [SerializeField]
        private Text _collected;
        [SerializeField]
        private TextMeshProUGUI _deaths;
        [SerializeField]
        private TextMeshProUGUI _kills;
        [SerializeField]
        private TextMeshProUGUI _barrels;

        [SerializeField]
        private Text _firstVictory;
        [SerializeField]
        private GameObject[] _firstVictoryObjects;

        [SerializeField]
        private GameObject[] _crystalObjects;

        [SerializeField]
        private Image _victoryStar;
        [SerializeField]
        private Image _fragsStar;
        [SerializeField]
        private Image _pickupsStar;

        [SerializeField]
        private MatchPlayerStatistic _stats;

        [Header("No premium")]
        [SerializeField]
        private CanvasGroup _noPremiumGroup;
        [SerializeField]
        private TextMeshProUGUI _ingame;
        [SerializeField]
        private Text _real;
        [SerializeField]
        private GameObject _receivedLabel;

        [Header("Premium")]
        [SerializeField]
        private CanvasGroup _premiumGroup;
        [SerializeField]
        private TextMeshProUGUI _ingamePremium;
        [SerializeField]
        private TextMeshProUGUI _realPremium;
        [SerializeField]
        private GameObject _getPremiumButton;
        [SerializeField]
        private Image[] _premiumStars;
        
        [SerializeField]
        private Image _maskBG;
        [SerializeField]
        private Mask _maskPremium;
        [SerializeField]
        private GameObject _maskUnderline;
        
        [SerializeField]
        private Image _maskBG_forPremBlock;
        [SerializeField]
        private Mask _maskPremium_forPremBlock;
        [SerializeField]
        private GameObject _maskUnderline_forPremBlock;

        [SerializeField]
        private GameObject _receivedWithPremLabel;

        [Header("Captions")]
        [SerializeField] 
        private GameObject _victory;
        [SerializeField] 
        private GameObject _defeat;

        [Header("Settings")]
        [SerializeField]
        private float _transparentCanvasGroupAlpha;

        [Dependency]
        private Gui _gui;
        [Dependency]
        private BattleResultsModule _battleResultsModule;
        [Dependency]
        private PremiumModule _premiumModule;
        [Dependency]
        private SharedTime _sharedTime;
        [Dependency]
        private DefinitionsContainer _definitionsContainer;
        [Dependency]
        private CarsModule _carsModule;
        [Dependency]
        private HonorPointsCalculator _honorPointsCalculator;
        [Dependency]
        private DesertWarsPurchaser _purchaser;
        [Dependency]
        private global::Rarity _rarity;
        [Dependency]
        private ScoreboardStateHolder _scoreboardStateHolder;

        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
            // The subscription lasts for the object's whole lifetime and is dropped in OnDestroy,
            // so it also fires while the screen is hidden; OnBuyPremium filters out that case.
            _premiumModule.OnBuyPremium.Subscribe(OnBuyPremium);
        }

        void OnDestroy()
        {
            _premiumModule.OnBuyPremium.Unsubscribe(OnBuyPremium);
        }

        void OnBuyPremium()
        {
            // activeSelf checks only this object's own flag, not its parents. Unity does not start
            // a coroutine on an inactive object.
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            StartCoroutine(DelayedPremiumBonus());
        }
        
        IEnumerator DelayedPremiumBonus()
        {
            // The subscription state is read and the bonus requested one frame after the purchase
            // event, not inside it.
            yield return null;
            UpdatePremiumState();
            SharedLogicCommand.BattleResultsModule.GivePremiumAccountBonus();
        }

        void OnEnable()
        {
            Debug.Log(_scoreboardStateHolder.GetScore(PhotonNetwork.player.ID));
            
            var results = _battleResultsModule.Results; 

            // The car, upgrade and main weapon ids of the active car must all exist in their
            // definition dictionaries, or the indexers throw KeyNotFoundException.
            var carState = _carsModule.ActiveCarClone;
            var carDef = _definitionsContainer.Defs.CarDefDict[carState.CarId];
            var carUpgradeDef = _definitionsContainer.Defs.CarUpgradeDefDict[carState.UpgradeId];
            var weaponDef = _definitionsContainer.Defs.WeaponDefDict[carState.MainWeaponId];
            var weaponUpgradeDef = _definitionsContainer.Defs.WeaponUpgradeDefDict[carState.MainWeaponUpgradeId];
            _stats.SetUpPlayerInfo(carDef, carUpgradeDef, weaponDef, weaponUpgradeDef);
            
            // Destroyed and Collected appear twice: here as legacy Text, and below as the
            // TextMeshPro kill and barrel counts.
            _destroyed.text = StringCache.ToStringFast(results.Destroyed);
            _collected.text = StringCache.ToStringFast(results.Collected);
            _damage.text = results.Damage.ToString(CultureInfo.InvariantCulture);

            _deaths.text = results.Deaths.ToString(CultureInfo.InvariantCulture);
            _kills.text = results.Destroyed.ToString(CultureInfo.InvariantCulture);
            _barrels.text = results.Collected.ToString(CultureInfo.InvariantCulture);

            // The in-game revenue is shown twice, once plain and once with the premium flag set to
            // true, so the two blocks can be compared. The real-currency revenue appears only in
            // the premium block.
            _ingame.text = StringCache.ToStringFast(_battleResultsModule.GetBattleRevenueIngame());
            _ingamePremium.text = StringCache.ToStringFast(_battleResultsModule.GetBattleRevenueIngame(true));
            _realPremium.text = StringCache.ToStringFast(_battleResultsModule.GetBattleRevenueReal());

            // Stars take the color of rarity 3, so the Rarity component needs at least four
            // containers, or GetRarity throws.
            var color = _rarity.GetRarity(3).Color;
            // Without a subscription one star is lit; with one, PremiumChestStars decides.
            // Example: a count of 2 colors stars 0 and 1 and leaves star 2 white. _premiumStars
            // needs at least three images.
            var starIndex = 1;
            if (_purchaser.IsAnySubscriptionActive())
                starIndex = _battleResultsModule.PremiumChestStars;
            for (int i = 0; i < 3; i++)
                _premiumStars[i].color = i < starIndex ? color : Color.white;

            _victory.SetActiveFast(results.Victory);
            _defeat.SetActiveFast(!results.Victory);

            _victoryStar.enabled = results.Victory;
            _fragsStar.enabled = results.MostKills;
            _pickupsStar.enabled = results.MostPickups;
            
            // UpdatePremiumState runs each time the screen opens, so the premium layout matches
            // the current subscription state.
            UpdatePremiumState();

			MasterAudio.PlaySound(SoundCatalog.CreditCalculation);
        }

        void UpdatePremiumState()
        {
            // Each element below is paired with a partner set to the opposite state, so only one
            // of the two blocks is emphasized. Example: with no subscription and a transparent
            // alpha of 0.4, the premium group drops to 0.4 and the no-premium group stays at 1.
            var hasPremium = _purchaser.IsAnySubscriptionActive();

            _getPremiumButton.SetActiveFast(!hasPremium);
            _receivedLabel.SetActiveFast(!hasPremium);
            _receivedWithPremLabel.SetActiveFast(hasPremium);

            _premiumGroup.alpha = !hasPremium ? _transparentCanvasGroupAlpha : 1f;
            _noPremiumGroup.alpha = !hasPremium ? 1 : _transparentCanvasGroupAlpha;

            _maskBG.enabled = hasPremium;
            _maskBG_forPremBlock.enabled = !hasPremium;

            _maskPremium.enabled = hasPremium;
            _maskPremium_forPremBlock.enabled = !hasPremium;

            _maskUnderline.SetActiveFast(hasPremium);
            _maskUnderline_forPremBlock.SetActiveFast(!hasPremium);
        }

        public void Close()
        {
            _gui.Close(gameObject);

            // The chest is tried after the screen is closed. A non-null reward list is shown in a
            // chest popup on the additional-notification layer.
            var rewards = SharedLogicCommand.BattleResultsModule.TryOpenPremiumChest();
            if (rewards != null)
            {
                var chestPopupScreen = _gui.Show<ChestPopupScreen>(GuiScreenType.AdditionalNotification);
                chestPopupScreen.ShowRewards("chest_premium", rewards);
            }

            // The results are cleared last, after the chest attempt made through the same module.
            SharedLogicCommand.BattleResultsModule.CleanResult();
        }
   
        public void BuyPremium()
        {
            // This only opens the premium screen; this screen's layout refresh comes from the
            // OnBuyPremium event, not from here.
            _gui.Show<PremiumScreen>();
        }
    }
}
