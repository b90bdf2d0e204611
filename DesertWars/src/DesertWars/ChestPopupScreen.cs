/*
 * Shows one chest slot in a popup with the chest's name, picture and description, a countdown
 * while it opens, and buttons to start opening, open at once for a price, cut time by watching an
 * ad, or go to the premium shop. ShowChestInfo picks the slot and sets the fixed layout. Update
 * then redraws the timers every frame from the remaining time that ChestSlotsModule reports. When
 * that time reaches zero, or an instant open returns rewards, the rewards go to ShowRewards, which
 * closes this popup and passes them to RewardsPopupScreen. Slot changes and failed money
 * reductions reach the popup through events it subscribes to only while enabled.
 */
using UnityEngine;
using DraviBex.UI;
using UnityEngine.UI;
using UnityDI;
using TMPro;
using System.Collections.Generic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.ServerClientUtils;
using DraviBex.Localization;
using System;
using System.Text;
using UnityEngine.U2D;

namespace DesertWars
{
	/// <summary>
	/// ShowChestInfo must run before the first Update, because Update reads chestDef and _slotInfo,
	/// which are set there.
	/// </summary>
	public class ChestPopupScreen : MonoBehaviour
	{
		[SerializeField]
		private Button _closeOnTapAnywhere;
		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private TextMeshProUGUI _chestTitle;
		[SerializeField]
		private Image _chestImage;
		[SerializeField]
		private SpriteAtlas _chestAtlas;
		[SerializeField]
		private TextMeshProUGUI _timeLeft;
		[SerializeField]
		private TextMeshProUGUI _timeLeftNotOpening;
		[SerializeField]
		private Slider _timeLeftSlider;
		[SerializeField]
		private Slider _timeLeftPremiumSlider;
		[SerializeField]
		private GameObject _slidersContainer;

		[SerializeField]
		private ChestRewardItem _rewardItemPrefab;

		[SerializeField]
		private GameObject _isOpeningContainer;
        [SerializeField]
        private Transform _rewardsContainer;
		[SerializeField]
		private Transform _rewardsDescriptionContainer;

		[SerializeField]
		private Button _openButton;
		[SerializeField]
		private Button _okButton;
		[SerializeField]
		private Button _openNowButton;
		[SerializeField]
		private Button _reduceTimeButton;
        [SerializeField]
        private Button _premiumTimeButton;
        [SerializeField]
        private Button _premiumIndicator;

        [SerializeField]
		private TextMeshProUGUI _openButtonTime;
		[SerializeField]
		private TextMeshProUGUI _openNowButtonCost;
		[SerializeField]
		private TextMeshProUGUI _reduceTimeButtonTime;
        [SerializeField]
        private TextMeshProUGUI _premiumTime;

        [SerializeField]
		private LootboxContentDescription[] _possibleRewards;
		[SerializeField]
		private TextMeshProUGUI _rewardsText;

        [SerializeField]
        private Carousel _carousel;
		[SerializeField]
		private Image _leftFade;
		[SerializeField]
		private Image _rightFade;

		/// <summary>
		/// Slot index chosen by ShowChestInfo; every command and query in this class is made for
		/// it.
		/// </summary>
		private int _slotId;

        private ChestSlotInfo _slotInfo;
		[Dependency]
		private Gui _gui;
		[Dependency]
		private ChestSlotsModule _chestSlotsModule;
		[Dependency]
		private DesertWarsChestModule _chestModule;
		[Dependency]
		private PremiumModule _premiumModule;
		[Dependency]
		private CarsModule _carsModule;
		[Dependency]
		private WeaponsModule _weaponsModule;
		[Dependency]
		private DesertWarsNotificationsManager _notificationsManager;
		[Dependency]
		private TutorialModule _tutorialModule;
		[Dependency]
		private SharedTime _sharedTime;
		[Dependency]
		private LocalizationData _localizationData;
        [Dependency]
        private DesertWarsPurchaser _purchaser;
		[Dependency]
		private AdsManager _ads;

		private ChestDef chestDef;
		private List<ChestsRewardDef> _rewardDefs;
		/// <summary>
		/// Set by ShowRewards and cleared in OnDisable. While it is set, Update only drives the
		/// carousel fades, and CloseOnTapAnywhere may advance the tutorial.
		/// </summary>
		private bool _gotRewards;

		private void Awake()
		{
			// Fills the [Dependency] fields first, because the button listeners below and every
			// later method use them.
			ContainerHolder.Container.BuildUp(this);

            _rewardDefs = new List<ChestsRewardDef>();

            _closeOnTapAnywhere.onClick.AddListener(CloseOnTapAnywhere);
			_closeButton.onClick.AddListener(CloseOnTapAnywhere);
			_okButton.onClick.AddListener(CloseOnTapAnywhere);
			_openButton.onClick.AddListener(OpenChest);
			_openNowButton.onClick.AddListener(InstantOpenChest);
			_reduceTimeButton.onClick.AddListener(ReduceTime);
			// Both premium buttons close this popup through the same path as the close buttons, so
			// the tutorial check still runs before the shop opens.
			_premiumTimeButton.onClick.AddListener(() =>
			{
				CloseOnTapAnywhere();
				_gui.Show<PremiumShopScreen>();
			});
			_premiumIndicator.onClick.AddListener(() =>
			{
				CloseOnTapAnywhere();
				_gui.Show<PremiumShopScreen>();
			});
		}
		float _timespanReducedByPremium;
		TimeSpan timeLeft;
		float _sliderValue;
		TimeSpan _premiumTimeLeft;
		private void OnEnable()
		{
			// Paired with the Unsubscribe calls in OnDisable, so a hidden popup stops reacting to
			// slot changes and failed payments.
			_chestSlotsModule.OnSlotsChanged.Subscribe (OnSlotChanged);
			_chestSlotsModule.OnFailedToReduceTimeByMoney.Subscribe (GoToPremiumShop);

			// ShowChestInfo sets this button again from the subscription state, so its final
			// visibility depends on which of the two runs last.
			_premiumTimeButton.gameObject.SetActive(!_premiumModule.IsPremiumActive(_sharedTime.Now));
        }

        private void GoToPremiumShop()
        {
            DraviBex.UI.GenericMessageBoxDef messageBox = new DraviBex.UI.GenericMessageBoxDef();
            messageBox.Icon = "message_box_assert";
            // The localized NotEnoughMoney text is a format string, and the localized bank
            // currency name is inserted into its first placeholder.
            messageBox.Description = string.Format(_localizationData.Get("NotEnoughMoney"), _localizationData.Get("bank_real_genetiv"));
            messageBox.ButtonAAction = () => { };
            messageBox.ButtonALabel = _localizationData.Get("common_cancel");
            // The second button closes this popup and opens the premium shop on its crystals page;
            // the first button has an empty action.
            messageBox.ButtonBAction = () =>
            {
				CloseOnTapAnywhere();
				_gui.Show<PremiumShopScreen>().ShowCrystalsScreen();
            };
            messageBox.ButtonBLabel = _localizationData.Get("GoToBank");

            DraviBex.UI.GenericMessageBoxScreen.Show (messageBox);
		}

		private void ReduceTime()
		{
			// The slot command and the statistics event are sent only from the callback handed to
			// ShowAd, under the rewardedVideo placement.
			_ads.ShowAd(
				() =>
			{
				SharedLogicCommand.ChestSlotsModule.ReduceTimeByAd(_slotId);
                GameStatistics.OnVideoWatched(_gui.TopScreen.name, "SpeedUp", _slotInfo.ChestTag);
			}, "rewardedVideo");
		}

        private void InstantOpenChest()
		{
			// A null result means the instant open did not happen, and the player is then offered
			// the bank instead of the rewards.
			var rewards = SharedLogicCommand.ChestSlotsModule.TryInstantOpenAndGiveRewardsFromChest (_slotId, _purchaser.IsAnySubscriptionActive());
            if (rewards != null)
            {
                ShowRewards(_slotInfo.ChestTag, rewards);
            }
            else
			{
				GoToPremiumShop();
			}
		}

		private void OpenChest()
		{
            // Only one chest may be opening at a time. On a conflict, a message with two empty
            // actions is shown and no command is sent.
            if (_chestSlotsModule.IsAnyOpeningChests())
            {
                DraviBex.UI.GenericMessageBoxDef messageBox = new DraviBex.UI.GenericMessageBoxDef();
                messageBox.Icon = "message_box_assert";
                messageBox.Caption = string.Empty;
                messageBox.Description = _localizationData.Get("chestOpeningConflict");
                messageBox.ButtonALabel = _localizationData.Get("common_ok");
                messageBox.ButtonAAction = () => { };
                messageBox.ButtonBLabel = _localizationData.Get("common_cancel");
                messageBox.ButtonBAction = () => { };

                DraviBex.UI.GenericMessageBoxScreen.Show(messageBox);
            }
            else
            {
                SharedLogicCommand.ChestSlotsModule.StartOpeningChest(_slotId);
            }
        }

        private void TakeRewards()
        {
			_rewardDefs = SharedLogicCommand.ChestSlotsModule.TryOpenChest(_slotId, _purchaser.IsAnySubscriptionActive());
		}

		private void OnSlotChanged()
		{
			// The display is refreshed only while the slot still holds a chest. Otherwise the last
			// shown state stays.
			_slotInfo = _chestSlotsModule.GetSlotInfo (_slotId);
			if (_slotInfo.HasChest)
			{
				ShowChestInfo(_slotId);
			}
		}

		readonly StringBuilder stringBuilder = new StringBuilder();
		/// <summary>
		/// In these formats, {0} is a localized label followed by hours, minutes and seconds. The
		/// Newline variants put the numbers on a line below the label, and the NoText variants drop
		/// the label and shift the numbers down to {0}.
		/// </summary>
		string timeFormatHoursNewline = "{0}\n<color=#009EC8FF>{1}</color><size=90%>h</size> <color=#009EC8FF>{2}</color><size=90%>m</size> <color=#009EC8FF>{3}</color><size=90%>s</size>";
		string timeFormatHours = "{0} <color=#009EC8FF>{1}</color><size=90%>h <color=#009EC8FF>{2}</color><size=90%>m</size> <color=#009EC8FF>{3}</color><size=90%>s</size>";
		string timeFormatNewline = "{0}\n<color=#009EC8FF>{1}</color><size=90%>m</size> <color=#009EC8FF>{2}</color><size=90%>s</size>";
		string timeFormat = "{0} <color=#009EC8FF>{1}</color><size=90%>m</size> <color=#009EC8FF>{2}</color><size=90%>s</size>";
		string timeFormatNoTextHours = "<color=#009EC8FF>{0}</color><size=90%>h <color=#009EC8FF>{1}</color><size=90%>m</size> <color=#009EC8FF>{2}</color><size=90%>s</size>";
		string timeFormatNoText = "<color=#009EC8FF>{0}</color><size=90%>m</size> <color=#009EC8FF>{1}</color><size=90%>s</size>";
		string timeFormatMin = "{0} <color=#009EC8FF>{1}</color><size=90%>m</size>";

		void Update()
		{
			// Once rewards are shown, the timer is skipped so the chest is not opened again. The
			// left fade shows once the carousel is scrolled away from its start, and the right
			// fade shows until it reaches its end.
			if (_gotRewards)
			{
				_leftFade.enabled = _carousel.scrollRect.horizontalScrollbar.value > 0.01f;
				_rightFade.enabled = _carousel.scrollRect.horizontalScrollbar.value < 0.99f;
				return;
			}

			// The ad button works only when a rewarded video is loaded and the module still allows
			// an ad reduction at the current time.
			_reduceTimeButton.interactable = (_ads.IsReady("rewardedVideo") && _chestSlotsModule.AdReduceAvailable(_sharedTime.Now));
			timeLeft = _chestSlotsModule.RemainingToOpenTime(_slotId, _sharedTime.Now, _purchaser.IsAnySubscriptionActive());
			// The premium countdown is the remaining time minus a fifth of the chest's full open
			// time. For example, 1800 s left on a 3600 s chest gives 1800 − 720 = 1080 s, shown as
			// 18m 0s.
			_premiumTimeLeft = TimeSpan.FromSeconds(timeLeft.TotalSeconds - chestDef.OpenTimeSeconds * 0.2f);

			List<ChestsRewardDef> rewardDefs;
			// When the countdown runs out, the chest is opened from here and the rewards are
			// shown, which sets _gotRewards for later frames.
			if (timeLeft.Ticks <= 0)
			{
				rewardDefs = SharedLogicCommand.ChestSlotsModule.TryOpenChest (_slotId, _purchaser.IsAnySubscriptionActive());
				ShowRewards (_slotInfo.ChestTag, rewardDefs);
				return;
			}
				
			stringBuilder.Length = 0;
			// Hours, days included, are shown only when at least one whole hour is left.
			if ((int)timeLeft.TotalHours > 0)
			{	
				stringBuilder.ConcatFormat(timeFormatNoTextHours, (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
			}
			else
			{
				stringBuilder.ConcatFormat(timeFormatNoText, timeLeft.Minutes, timeLeft.Seconds);
			}
			_timeLeft.SetText(stringBuilder);

            // With a subscription, the full duration is scaled by ChestOpenTimeFactor, which
            // matches the subscription flag passed to RemainingToOpenTime above.
            float fullOpenTime = chestDef.OpenTimeSeconds;
            if (_purchaser.IsAnySubscriptionActive())
            {
                fullOpenTime *= PremiumModule.ChestOpenTimeFactor;
            }
			// The slider holds the fraction of time still left. For example, 1800 s of a 3600 s
			// open time gives 0.5.
			_sliderValue = (float)timeLeft.TotalSeconds / fullOpenTime;
			_timeLeftSlider.value = _sliderValue;
            if (_purchaser.IsAnySubscriptionActive())
            {
                _timeLeftPremiumSlider.value = _sliderValue;
            }
            else
            {
                // Without a subscription, the premium slider runs 0.2 behind the main one while
                // the chest is opening, for example 0.3 against 0.5, and stays full before opening
                // starts.
                _timeLeftPremiumSlider.value = !_slotInfo.IsOpening ? 1 : _sliderValue - 0.2f;
            }

			// The premium label is rewritten only while premium time remains, so it keeps its last
			// text after that.
			if (_premiumTimeLeft.Ticks > 0)
			{
				stringBuilder.Length = 0;
				if ((int)_premiumTimeLeft.TotalHours > 0)
				{
					stringBuilder.ConcatFormat(timeFormatHoursNewline, _localizationData.Get("buy_premium_name"), (int)_premiumTimeLeft.TotalHours, _premiumTimeLeft.Minutes, _premiumTimeLeft.Seconds);
				}
				else
				{
					stringBuilder.ConcatFormat(timeFormatNewline, _localizationData.Get("buy_premium_name"), _premiumTimeLeft.Minutes, _premiumTimeLeft.Seconds);
				}
				_premiumTime.SetText(stringBuilder);
			}

			stringBuilder.Length = 0;
			if ((int)timeLeft.TotalHours > 0)
			{
				stringBuilder.ConcatFormat(timeFormatHours, _localizationData.Get("open"), (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
			}
			else
			{
				stringBuilder.ConcatFormat(timeFormat, _localizationData.Get("open"), timeLeft.Minutes, timeLeft.Seconds);
			}
			_openButtonTime.SetText(stringBuilder);

			stringBuilder.Length = 0;
            // The instant-open price is asked for again each frame, so it follows the shrinking
            // remaining time.
            stringBuilder.ConcatFormat("{0} {1} <sprite name=\"money_hard\">", _localizationData.Get("open_now"), _chestSlotsModule.GetPriceForReducingByMoney(_slotId, _sharedTime.Now, _purchaser.IsAnySubscriptionActive()));
			_openNowButtonCost.SetText (stringBuilder);

			stringBuilder.Length = 0;
			// The localized reduce_by text is a format whose first placeholder receives the
			// highlighted 30.
			stringBuilder.ConcatFormat(_localizationData.Get("reduce_by"), "<color=#009EC8FF>30</color>");
			_reduceTimeButtonTime.SetText (stringBuilder);
		}

		public void ShowChestInfo(int slotId)
		{
			_slotId = slotId;
			_slotInfo = _chestSlotsModule.GetSlotInfo(_slotId);
			chestDef = _chestModule.GetChestByTag(_slotInfo.ChestTag);
            _chestTitle.text = _localizationData.Get(chestDef.Name);
			// The sprite name is built from the rarity, for example rarity 3 gives chest_03.
			_chestImage.sprite = _chestAtlas.GetSprite("chest_0" + chestDef.ChestRarity);

			timeLeft = _chestSlotsModule.RemainingToOpenTime(_slotId, _sharedTime.Now, _purchaser.IsAnySubscriptionActive());
			_timespanReducedByPremium = chestDef.OpenTimeSeconds * 0.2f;

			// Before opening only the Open button shows. While opening, the open-now and ad
			// buttons show. After the time runs out, none of the three is shown.
			_openButton.gameObject.SetActive (timeLeft.Ticks > 0 && !_slotInfo.IsOpening);
			_openNowButton.gameObject.SetActive (timeLeft.Ticks > 0 && _slotInfo.IsOpening);
			_reduceTimeButton.gameObject.SetActive (timeLeft.Ticks > 0 && _slotInfo.IsOpening);
			_okButton.gameObject.SetActive (_gotRewards);

			_rewardsContainer.gameObject.SetActive (false);
			_isOpeningContainer.SetActive (true);
				
			_premiumTimeButton.gameObject.SetActive (false);

            if (timeLeft.Ticks > 0 && _slotInfo.IsOpening)
			{
				_premiumTimeButton.gameObject.SetActive (!_purchaser.IsAnySubscriptionActive());
			}
			
			// The reward list shows only when no time is left. Otherwise the chest's localized
			// description is shown.
			_rewardsContainer.gameObject.SetActive(timeLeft.Ticks <= 0);
			_rewardsDescriptionContainer.gameObject.SetActive(timeLeft.Ticks > 0);

			stringBuilder.Length = 0;
			_rewardsText.text = _localizationData.Get (chestDef.Name + "_description");
        }


		public void ShowRewards(string chestTag, List<ChestsRewardDef> rewards)
        {
            // Resolves the tag to its definition and then uses the ChestDef overload.
            chestDef = _chestModule.GetChestByTag(chestTag);
            ShowRewards(chestDef, rewards);            
        }

        public void ShowRewards(ChestDef def, List<ChestsRewardDef> rewards)
        {
            _gotRewards = true;
            _rewardDefs = rewards;
            chestDef = def;
            // The fields are set before closing, because CloseOnTapAnywhere reads _gotRewards to
            // decide whether to advance the tutorial.
            CloseOnTapAnywhere();
            var rewardScreen = _gui.Show<RewardsPopupScreen>(GuiScreenType.Popup, false);
            rewardScreen.ShowRewards(def, rewards);
        }

        private void OnDisable()
		{
			_chestSlotsModule.OnSlotsChanged.Unsubscribe (OnSlotChanged);
			_chestSlotsModule.OnFailedToReduceTimeByMoney.Unsubscribe (GoToPremiumShop);

			// Clears the rewards state, so the next time the popup is enabled it starts with its
			// timer running again.
			_gotRewards = false;
        }

        private void CloseOnTapAnywhere()
        {
            // During the GetChest tutorial step, closing checks cars and weapons for newly
            // unlocked items before the step may advance.
            if (_tutorialModule.CurrentStep == TutorialStep.GetChest)
            {
                UpgradeUtils.CheckItemsForUnlock(_carsModule, _notificationsManager);
                UpgradeUtils.CheckItemsForUnlock(_weaponsModule, _notificationsManager);
                // The chest is got once its rewards are shown; the next step tops up the shotgun's tokens.
                if (_gotRewards)
                {
                    SharedLogicCommand.TutorialModule.SetStep(TutorialStep.GoToGarage);
                }
            }

            // Every close path, including the premium and reward paths, ends here by hiding this
            // popup through Gui.
            _gui.Hide(gameObject);
        }
    }
}
