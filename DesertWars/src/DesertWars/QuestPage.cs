/*
 * Tab page listing the quests of one class, set by _questClass. Awake injects dependencies, hooks
 * the error and reroll-failure handlers for the page's whole lifetime and asks the module to check
 * for errors. Each enable hooks the list-change and completion events, sends an update-event
 * command and rebuilds. Rebuild destroys every existing row and creates one QuestPageItem per
 * quest state that has a definition, matches the class and is not hidden after its reward was
 * used. It then sets the counters text and the empty placeholder.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityDI;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.ServerClientUtils;
using DraviBex.UI;
using DraviBex.Localization;

namespace DesertWars
{
    //Страница с квестами
    public class QuestPage : TabPage
    {
        //Injection
        [Dependency]
        private QuestModule _questModule;
        [Dependency]
        private SharedTime _sharedTime;
        [Dependency]
        private LocalizationData _localizationData;
        [Dependency]
        private Dictionary<string, QuestDef> _questDefsDictionary;

        //Тип квеста, который показывает страница: обычный/эвент
        [SerializeField]
        private string _questClass = "Regular";

        //Квест
        [SerializeField]
        private QuestPageItem _questPrefab;

        //Владелец квеста
        [SerializeField]
        private Transform _questContainer;

        [SerializeField]
        private TMPro.TextMeshProUGUI _counters;

        [SerializeField]
        private GameObject _noQuestsAvailable;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);

            // These two handlers stay subscribed while the page is disabled and are removed only
            // in OnDestroy. Errors and failed rerolls are therefore still reported while this tab
            // is hidden.
            _questModule.OnQuestError.Subscribe(OnQuestError);
            _questModule.OnRerollFailed.Subscribe(OnRerollFailed);
            _questModule.CheckQuestErrors();
        }

        private void OnEnable()
        {
            _questModule.OnListChanged.Subscribe(Rebuild);
            _questModule.OnQuestCompleted.Subscribe(OnQuestCompleted);

            // Each time the page is shown, it sends the update-event command and then rebuilds
            // from the module's current quest states.
            CommandProcessor.Process<object, S.QuestEventsModule_UpdateEvent>(new S.QuestEventsModule_UpdateEvent());

            Rebuild();
        }

        private void OnDisable()
        {
            _questModule.OnListChanged.Unsubscribe(Rebuild);
            _questModule.OnQuestCompleted.Unsubscribe(OnQuestCompleted);
        }

        private void OnQuestCompleted(QuestDef q)
        {
            Rebuild();
        }

        private void OnDestroy()
        {
            _questModule.OnQuestError.Unsubscribe(OnQuestError);
            _questModule.OnRerollFailed.Unsubscribe(OnRerollFailed);
        }

        private void OnQuestError(string s)
        {
            Debug.LogError(s);
        }

        private void OnRerollFailed(TimeSpan timeToNextReroll)
        {
            // Only the hours and minutes parts are shown. For example, 1 h 5 min gives "1:05",
            // while 1 day 2 h gives "2:00" because TimeSpan.Hours drops whole days.
            var timeToNextRerollString = string.Format("{0:D1}:{1:D2}", timeToNextReroll.Hours, timeToNextReroll.Minutes);
            var def = new GenericMessageBoxDef();
            def.Caption = _localizationData.Get("Message");
            def.Description = string.Format(_localizationData.Get("QuestRerollFailed"), timeToNextRerollString);
            def.ButtonAAction = () => { };
            def.ButtonALabel = _localizationData.Get("OK");
            GenericMessageBoxScreen.Show(def);
        }

        protected override void UpdatePage()
        {
        }

        //Пересоздать все квесты по новой
        private void Rebuild()
        {
            Debug.Log("Rebuild");

            var quests = _questModule.QuestStates();

            // Children are destroyed back to front. Destroy takes effect at the end of the frame,
            // so new rows are added beside old ones that are still pending removal.
            for (int i = _questContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(_questContainer.GetChild(i).gameObject);
            }

            var createdQuestCounter = 0;

            for (int i = 0; i < quests.Length; i++)
            {
                // A state without a definition is logged and skipped, so it neither shows nor
                // counts toward the empty-list check.
                if (!_questDefsDictionary.ContainsKey(quests[i].Id))
                {
                    Debug.LogError("Not found quest def: " + quests[i].Id);
                    continue;
                }

                //Создавать только если квест относится к выбранному классу
                var questClass = _questDefsDictionary[quests[i].Id].QuestClass;
                if (_questClass != questClass)
                {
                    continue;
                }

                var questDef = _questDefsDictionary[quests[i].Id];

                // A quest is hidden once its completion is registered and its reward used, unless
                // its definition is AlwaysVisible. A claimed, non-always-visible quest therefore
                // disappears on the next rebuild.
                if (questDef.AlwaysVisible == false && (quests[i].CompleteRegistered && quests[i].RevenueUsed == true))
                {
                    continue;
                }

                var item = Instantiate(_questPrefab, _questContainer, false); 

                item.Init(questDef);
                createdQuestCounter++;
            }

            if (_counters != null)
            {
                // The counters text shows only while the module reports rerollable quests of this
                // class at the current shared time.
                _counters.enabled = _questModule.HasQuestsToReroll(_sharedTime.Now, _questClass);
            }

            if (_noQuestsAvailable != null)
            {
                // The placeholder shows when no row was created, including when every state was
                // filtered out above.
                _noQuestsAvailable.SetActive(createdQuestCounter == 0);
            }
        }

        /// <summary>
        /// Delegates straight to the module, and _questClass plays no part in the result.
        /// </summary>
        public bool AnyUnclaimedQuests()
        {
            return _questModule.AnyCompletedQuests;
        }
    }
}
