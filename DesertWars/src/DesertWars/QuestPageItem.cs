/*
 * One quest row. Init stores the definition and fills in the localized name and description, the
 * reward amount, the progress and the button states. It then wires the claim, double-claim and
 * reroll buttons, where the double claim runs only after a rewarded ad. While enabled, the row
 * listens for time updates and this quest's progress increments, and it re-reads its state from
 * the quest module through UpdateProgress. RevenueReady and RevenueUsed, derived from that state,
 * decide whether the claim buttons and revenue mark appear. Claiming sends a command and opens a
 * reward popup with the definition's amount, doubled on the ad path.
 */
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityDI;
using DarkTonic.MasterAudio;
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogicClient;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;

namespace DesertWars
{
    //Квест
    public class QuestPageItem : MonoBehaviour
    {
        //Injection
        [Dependency]
        private LocalizationData _localizationData;
        [Dependency]
        private QuestModule _questModule;
        [Dependency]
        private SharedTime _sharedTime;
        [Dependency]
        private Gui _gui;
        [Dependency]
        private Dictionary<string, ChestsRewardDef> _chestsRewardDefsDict;
        [Dependency]
        private AdsManager _ads;
        

        //Состояние квеста
        public S.QuestState QuestState { get; set; }
        //Definition квеста
        public QuestDef QuestDef { get; set; }

        [Header("Rewards details")]
        [SerializeField]
        private Image _selectedMark;

        //Показывает, что есть Revenue и его можно забрать
        [SerializeField]
        private Image _hasRevenueMark;

        //Кнопки забора вознаграждения
        [Header("Buttons")]
        [SerializeField]
        private Button _getRevenueButton;

        [SerializeField]
        private Button _getRevenueX2Button;

        [SerializeField]
        private Image _progressContainer;

        [SerializeField]
        private Image _progressBackground;
        [SerializeField]
        private Image _rewardsBackground;

        //канвасы для вознаграждений засчёт квеста
        [SerializeField]
        private TMPro.TextMeshProUGUI[] _rewards;
        
        //Локализованное значение квеста
        [Header("Quest details")]
        [SerializeField]
        private TMPro.TextMeshProUGUI _name;
        [SerializeField]
        private TMPro.TextMeshProUGUI _description;
        [SerializeField]
        private TMPro.TextMeshProUGUI _progress;
        [SerializeField]
        private Color _notStarted;
        [SerializeField]
        private Color _inProgress;
        [SerializeField]
        private Color _inProgressBackground;
        [SerializeField]
        private Color _inProgressBackgroundLight;
        [SerializeField]
        private Color _completed;
        [SerializeField]
        private Color _completedBackground;

        //Кнопка прерола
        [SerializeField]
        private Button _rerollButton;

        //Получить локализованное название квеста
        public string GetQuestName()
        {
            if (QuestDef == null)
            {
                return "No such quest";
            }

            // The name is formatted with the raw Amount, unlike the description and the progress
            // text, which add AmountOffset.
            return GetLocalizedText(QuestDef.Name, QuestDef.Amount.ToString());
        }

        //Получить локализованное описание квеста
        public string GetQuestDescription()
        {
            if (QuestDef == null)
            {
                return "No such quest";
            }

            // For example, Amount 10 with AmountOffset 5 puts "15" into the description's
            // placeholder.
            return GetLocalizedText(QuestDef.Description, (QuestDef.Amount + QuestDef.AmountOffset).ToString());
        }

        //Локализованный текст
        private string GetLocalizedText(string originalText, string argument = "")
        {
            // Only templates containing {0} go through string.Format, so a template without it
            // comes back unchanged and the argument is ignored. A template that uses {1} or higher
            // would make string.Format throw a FormatException, since only one argument is passed.
            string localizedText = _localizationData.Get(originalText);
            //Если текст локализуется с параметром (обычно amount)
            if (localizedText.Contains("{0}"))
            {
                return string.Format(localizedText, argument);
            }

            return localizedText;
        }

        //Когда квест активен - подписаться на обновления
        private void OnEnable()
        {
            // The row is injected on its first enable. For an active prefab, that enable happens
            // inside Instantiate, before QuestPage calls Init, so Init and the handlers find the
            // dependencies ready.
            if (_questModule == null)
            {
                ContainerHolder.Container.BuildUp(this);
            }

            // These are subscribed on each enable and removed in OnDisable, so a disabled row
            // receives no updates. OnDestroy repeats the removal.
            _questModule.OnTimeUpdated.Subscribe(UpdateProgress);
            _questModule.OnQuestCompletedIncrement.Subscribe(OnQuestCompletedIncrement);
        }

        private void OnDisable()
        {
            if (_questModule != null)
            {
                _questModule.OnTimeUpdated.Unsubscribe(UpdateProgress);
                _questModule.OnQuestCompletedIncrement.Unsubscribe(OnQuestCompletedIncrement);
            }
        }

        //Обновить квест в зависимости от состояния
        public void Init(QuestDef def)
        {
            // QuestDef must be set first, because the name, description, reward and progress steps
            // all read it.
            QuestDef = def;
            _name.text = GetQuestName();
            _description.text = GetQuestDescription();

            //Revenue
            SetupRevenue(QuestDef);

            //Квесты
            UpdateProgress();
            // UpdateProgress leaves QuestState null when the module has no state for this quest;
            // such a quest reads as neither ready nor used.
            if (_hasRevenueMark != null)
            {
                _hasRevenueMark.gameObject.SetActive(RevenueReady && !RevenueUsed);
            }

            //Подписка на события
            SubscribeQuestGetRevenueButton();

            // Rows start unselected. The setter does nothing when no selection mark is assigned.
            Selected = false;

            if (_rerollButton != null)
            {
                _rerollButton.onClick.AddListener(Reroll);
                //Кнопку отображать только если квест относится к обычным квестам
                _rerollButton.gameObject.SetActive(QuestDef.QuestClass == "Regular");
            }
        }

        //Выбран
        public bool Selected
        {
            get
            {
                // Without a mark, the row always reads as unselected.
                if (_selectedMark == null)
                {
                    return false;
                }

                return _selectedMark.gameObject.activeSelf;
            }
            set
            {
                if (_selectedMark != null)
                {
                    _selectedMark.gameObject.SetActive(value);
                }
            }
        }

        //Смена награды
        protected virtual void SetupRevenue(QuestDef questDef)
        {
            // A missing reward id is logged, and the reward slots keep whatever state the prefab
            // gave them.
            if (!_chestsRewardDefsDict.ContainsKey(questDef.RevenueId))
            {
                Debug.LogError("Failed to get revenue ID " + questDef.RevenueId + " for quest " + questDef.Id);
                return;
            }

            var reward = _chestsRewardDefsDict[questDef.RevenueId];

            // _rewards must hold at least three texts: slot 0 for ItemType "ingame", 1 for "real"
            // and 2 for "tokens". Each slot's parent shows only for its own type, so an unknown
            // type hides all three. Amounts are written with the invariant culture.
            _rewards[0].transform.parent.gameObject.SetActive(reward.ItemType == "ingame");
            _rewards[0].text = reward.Amount.ToString(CultureInfo.InvariantCulture);

            _rewards[1].transform.parent.gameObject.SetActive(reward.ItemType == "real");
            _rewards[1].text = reward.Amount.ToString(CultureInfo.InvariantCulture);

            _rewards[2].transform.parent.gameObject.SetActive(reward.ItemType == "tokens");
            _rewards[2].text = reward.Amount.ToString(CultureInfo.InvariantCulture);
        }

        //Обновить прогресс выполнения квеста
        private void UpdateProgress()
        {
            // Returns early if injection has not yet supplied the module.
            if (_questModule==null)
                return;
                
            // The state is looked up again by id on every call. FirstOrDefault gives null when the
            // module has no entry, and the method then stops before touching any UI.
            QuestState = _questModule.QuestStates().FirstOrDefault(x => x.Id == QuestDef.Id);

            if (QuestState == null)
                return;

            // Example below the target: Completed 3.6, Amount 10 and offset 5 display 9 of 15,
            // because RoundToInt(3.6) is 4 and 4 + 5 is 9. Once the target is reached, reroll is
            // hidden and both claim buttons are switched on, and the ready-and-unused check below
            // then sets their final state.
            if (QuestState.Completed < QuestDef.Amount)
            {
                _progress.text = string.Format(
                    _localizationData.Get("QuestProgress"),
                    Mathf.RoundToInt(QuestState.Completed) + QuestDef.AmountOffset,
                    QuestDef.Amount + QuestDef.AmountOffset
                );
            }
            else
            {
                // Once the target is reached, this row hides the reroll button. Only a later Init
                // turns it back on.
                if (_rerollButton != null)
                {
                    _rerollButton.gameObject.SetActive(false);
                }

                if (_getRevenueButton != null)
                {
                    _getRevenueButton.gameObject.SetActive(true);
                }

                if (_getRevenueX2Button != null)
                {
                    _getRevenueX2Button.gameObject.SetActive(true);
                }
            }

            _progress.text = string.Format(
                _localizationData.Get("QuestProgress"),
                Mathf.RoundToInt(QuestState.Completed) + QuestDef.AmountOffset,
                QuestDef.Amount + QuestDef.AmountOffset
            );

            if (_getRevenueButton != null)
            {
                // Both claim buttons end up visible only while the target is reached and the
                // reward is unused. For example, Completed 10 of 10 with RevenueUsed false shows
                // them.
                _getRevenueButton.gameObject.SetActive(RevenueReady && !RevenueUsed);
            }
            else
            {
                Debug.LogError(
                    "Congratulations! You've reproduced a rare/legendary bug. Send a message to Jamie Fenwick");
            }

            if (_getRevenueX2Button != null)
            {
                _getRevenueX2Button.gameObject.SetActive(RevenueReady && !RevenueUsed);
            }
            else
            {
                Debug.LogError(
                    "Congratulations! You've reproduced a rare/legendary bug. Send a message to Jamie Fenwick");
            }

            // Colors change only once some progress exists. At zero, the row keeps its prefab
            // colors, since _notStarted is not applied here.
            if (QuestState.Completed > 0)
            {
                // Completion compares the raw Completed value with Amount, without rounding or
                // offset. For example, 9.5 of 10 with offset 5 still uses the in-progress colors,
                // even though the text reads 15 of 15.
                bool complete = QuestState.Completed >= QuestDef.Amount;

                _progressContainer.color = complete ? _completed : _inProgress;
                _progressBackground.color = complete ? _completedBackground : _inProgressBackground;
                _rewardsBackground.color = _inProgressBackgroundLight;

                _name.color = complete ? _completed : _inProgress;
                _description.color = _inProgress;
                _progress.color = complete ? _completed : _inProgress;
            }
        }

        //Подписка на получение награды
        private void SubscribeQuestGetRevenueButton()
        {
            if (_getRevenueButton != null)
            {
                // Both claim buttons get their listeners here and are shown only when the reward
                // is ready and unused.
                _getRevenueButton.onClick.AddListener(GiveRevenue);
                _getRevenueButton.gameObject.SetActive(RevenueReady && !RevenueUsed);
            }

            if (_getRevenueX2Button != null)
            {
                _getRevenueX2Button.onClick.AddListener(ShowAdForX2);
                _getRevenueX2Button.gameObject.SetActive(RevenueReady && !RevenueUsed);
            }
        }

        private void ShowAdForX2()
        {
            // The doubled claim runs only as the callback of ShowAd for the "rewardedVideo"
            // placement.
            _ads.ShowAd(GiveRevenueX2, "rewardedVideo");
        }

        //Перероллить квест
        private void Reroll()
        {
            // Sends the reroll request for this quest id through the shared-logic command layer.
            SharedLogicCommand.QuestModule.RerollQuest(QuestDef.Id);
        }

        protected virtual void GiveRevenueX2()
        {
            // Passing true requests the doubled reward. The video view is recorded under the top
            // screen's name, and the popup shows twice the amount.
            SharedLogicCommand.QuestModule.GiveQuestRevenue(QuestDef.Id, true);
            GameStatistics.OnVideoWatched(_gui.TopScreen.name, "DoubleReward", QuestDef.Id);
            ShowRewardMessage(true);
        }

        //Забрать награду (могут быть лутбоксы)
        protected virtual void GiveRevenue()
        {
            // Claims the normal reward for this quest id, then opens the popup with the
            // definition's amount.
            SharedLogicCommand.QuestModule.GiveQuestRevenue(QuestDef.Id, false);
            ShowRewardMessage();
        }

        protected virtual void ShowRewardMessage(bool doubleReward = false)
        {
            var rewardScreen = _gui.Show<QuestRewardPopupScreen>(GuiScreenType.Popup, false);
            // The reward is read by direct index, so this throws KeyNotFoundException when
            // RevenueId is missing. For example, Amount 50 is shown as 100 on the doubled path.
            var reward = _chestsRewardDefsDict[QuestDef.RevenueId];
            rewardScreen.SetRewards(reward.ItemType, doubleReward ? reward.Amount * 2 : reward.Amount);
        }

        //Отписка
        private void OnDestroy()
        {
            if (_questModule != null)
            {
                _questModule.OnTimeUpdated.Unsubscribe(UpdateProgress);
                _questModule.OnQuestCompletedIncrement.Unsubscribe(OnQuestCompletedIncrement);
            }
        }

        //Сервер сообщает, что прогресс по квесту обновлён, обновить квест
        private void OnQuestCompletedIncrement(string id, float counter)
        {
            // Events for other quests are ignored. The counter argument is not used, and the state
            // is re-read from the module instead.
            if (QuestDef.Id == id)
            {
                UpdateProgress();
            }
        }

        //Revenue готов
        public bool RevenueReady => QuestState != null && QuestState.Completed >= QuestDef.Amount;

        //Revenue использован
        public bool RevenueUsed => QuestState != null && QuestState.RevenueUsed;

        [ContextMenu("DebugIncrease")]
        public void DebugIncrease()
        {
            // Editor context-menu action that asks for 2 to be added to this quest's progress. It
            // needs QuestState to be set by UpdateProgress, or the id access throws. It then logs
            // the Completed value the row currently holds.
            var command = new S.QuestModule_IncrementQuestById()
            {
                delta = 2, questId = QuestState.Id
            };

            DraviBex.SharedLogicClient.CommandProcessor.Process<object, S.QuestModule_IncrementQuestById>(command);
            Debug.Log(QuestState.Id + " Completed " + QuestState.Completed);
        }
    }
}
