/*
 * Lists the premium pack offers and tracks the remaining premium time. Awake creates one item from
 * the template prefab for each PremiumPackDef, marks one item as best offer and then hides the
 * template. Each frame, Update redraws the countdown and the fill image from the shared clock.
 * When premium is bought, the screen waits one frame, shows a congratulations box and closes
 * itself.
 */
using System;
using System.Collections;
using DraviBex;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using DraviBex.Utils;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DesertWars
{
    public class PremiumScreen : MonoBehaviour
    {
        [Dependency] private Gui _gui;
        [Dependency] private Definitions _definitions;
        [Dependency] private PremiumModule _premiumModule;
        [Dependency] private SharedTime _sharedTime;
        [Dependency] private LocalizationData _localizationData;

        [SerializeField] private RectTransform _container;
        [SerializeField] private PremiumShopItem _premiumScreenItemPrefab;
        [SerializeField] private RectTransform _activatedContainer;

        [SerializeField] private TextMeshProUGUI _remainTime;
        [SerializeField] private Image _image;
        
        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);

            for (int i = 0; i < _definitions.PremiumPackDefs.Count; i++)
            {
                // Packs whose id contains "test" are left out of the list.
                if (_definitions.PremiumPackDefs[i].Id.Contains("test"))
                {
                    continue;
                }
                
                var item = Instantiate(_premiumScreenItemPrefab, _container, false);
                item.Def = _definitions.PremiumPackDefs[i];
                // The index counts every def, skipped ones included. The best offer is therefore
                // the second def in the list, and only if that def is not a test pack.
                if (i == 1)
                {
                    item.SetAsBestOffer();
                }
            }

            // The template is a scene object that Instantiate copied. It is hidden only after all
            // the copies exist, so the copies start active.
            _premiumScreenItemPrefab.gameObject.SetActive(false);
            _premiumModule.OnBuyPremium.Subscribe(DelayedUpdateMode);
            
            foreach (var button in GetComponentsInChildren<Button>(true))
            {
                button.onClick.AddListener((() => DarkTonic.MasterAudio.MasterAudio.PlaySound("UiClick")));
            }
        }

        private void OnDestroy()
        {
            _premiumModule.OnBuyPremium.Unsubscribe(DelayedUpdateMode);
        }

        /// <summary>
        /// The purchase event only starts a coroutine here, so the confirmation is deferred to the
        /// next frame.
        /// </summary>
        void DelayedUpdateMode()
        {
            StartCoroutine(DelayedUpdateModeCoroutine());
        }

        IEnumerator DelayedUpdateModeCoroutine()
        {
            //фикс - ждет один кадр. Чтобы все кнопки применились
            yield return null;

            UpdateMode();
        }

        public void Update()
        {
            TimeSpan left = _premiumModule.TimeToFinish(_sharedTime.Now);

            // Once at least one day remains, the days format is used. The day word comes from
            // Declension, which picks among the nominative, genitive and plural forms by the
            // count. Under a day, only hours, minutes and seconds are shown.
            var needDays = left.Days > 0;

            if (needDays)
            {
                _remainTime.text = string.Format(_localizationData.Get("premium_timer_days"),
                    left.Days, Declension.GetDeclension(left.Days, _localizationData.Get("day_nominativ"),
                        _localizationData.Get("day_genetiv"), _localizationData.Get("day_plural")), left.Hours,
                    left.Minutes, left.Seconds);
            }
            else
            {
                _remainTime.text = string.Format(_localizationData.Get("premium_timer"), left.Hours, left.Minutes,
                    left.Seconds);
            }

            // The fill shows the remaining share of the premium period. At a progress of 0.25, for
            // example, the image is 75% full.
            _image.fillAmount = 1.0f - _premiumModule.NormalizedProgress(_sharedTime.Now);
        }
        
        public void Close()
        {
            _gui.Hide(gameObject);
        }

        /// <summary>
        /// The Close call comes after the message box is shown, so the box stays up while this
        /// screen hides.
        /// </summary>
        private void UpdateMode()
        {
            Debug.Log("UpdateMode");
            var dataDef = new GenericMessageBoxDef
            {
                Icon = "icon_premium_crown",
                Caption = _localizationData.Get("Congratulations"),
                Description = _localizationData.Get("premium_activated"),
                ButtonALabel = _localizationData.Get("common_ok"),
                ButtonAAction = () => { },
            };
            GenericMessageBoxScreen.Show(dataDef);
            Close();
        }
    }
}
