/*
 * Lists the currently active offers as cards. On enable it asks the shared-logic OffersModule
 * command to update offers and then rebuilds the list, and it also rebuilds whenever an offer is
 * bought or added. A rebuild destroys earlier clones and instantiates one card per active offer
 * from the prefab named by the offer's OfferCardName. It then switches between the list and a "no
 * offers" placeholder. Buttons under the screen at Awake play a click sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.ServerClientUtils;
using DraviBex.PremiumShop;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace DesertWars
{
    public class OffersScreen : MonoBehaviour
    {
        [Dependency] private Definitions _definitions;
        [Dependency] private Purchaser _purchaser;
        [Dependency] private Gui _gui;
        [Dependency] private OffersModule _offersModule;
        [Dependency] private SharedTime _sharedTime;

        [SerializeField] private OfferScreenItem[] _offerItemPrefabs;
        [SerializeField] private RectTransform _container;
        [SerializeField] private GameObject _noActiveOffers;

        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
            _offersModule.OnBuyOffer.Subscribe(OnBuyOffer);
            _offersModule.OnAddedOffer.Subscribe(OnAddedOffer);
            
            // Inactive buttons are included, but cards instantiated later get no click sound.
            foreach (var button in GetComponentsInChildren<Button>(true))
            {
                button.onClick.AddListener(
                    () => { 
                        DarkTonic.MasterAudio.MasterAudio.PlaySound("UiClick");
                    }
                );
            }        
        }
        
        void OnEnable()
        {
            SharedLogicCommand.OffersModule.UpdateOffers();
            UpdateOffersList();
        }

        void OnDestroy()
        {
            _offersModule.OnBuyOffer.Unsubscribe(OnBuyOffer);
            _offersModule.OnAddedOffer.Unsubscribe(OnAddedOffer);
        }
        
        void OnBuyOffer(OfferDef offer)
        {
            UpdateOffersList();
        }
        
        void OnAddedOffer(OfferDef offer)
        {
            UpdateOffersList();
        }

        private void UpdateOffersList()
        {
            // Unity adds "(Clone)" to instantiated copies, so only runtime cards are removed and
            // the prefab templates stay; Destroy takes effect later, so the children stay in place
            // during this loop.
            for (int i = _container.childCount - 1; i >= 0; i--)
            {
                Transform t = _container.GetChild(i);
                if (t.name.Contains("Clone"))
                {
                    Destroy(t.gameObject);
                }
            }

            List<OfferState> activeOffers = _offersModule.ActiveOffers(_sharedTime.Now);
            foreach (var activeOffer in activeOffers)
            {
                OfferDef offerDef = _definitions.OfferDefDict[activeOffer.OfferId];
                
                // The prefab is chosen by GameObject name, so the prefab names must equal the
                // definitions' OfferCardName values.
                var prefab = _offerItemPrefabs.FirstOrDefault(x => x.name == offerDef.OfferCardName);
                if (prefab == null)
                {
                    Debug.LogError("Can't find offer with id = " + offerDef.OfferCardName);
                    continue;                    
                }
                var card = Instantiate(prefab);
                card.gameObject.SetActive(true);
                RectTransform rectTransform = card.GetComponent<RectTransform>();
                rectTransform.SetParent(_container, false);
                card.SetOffer(activeOffer);
            }
            // Templates are hidden after cloning; each clone was activated on its own.
            foreach (var offerItemPrefab in _offerItemPrefabs)
            {
                offerItemPrefab.gameObject.SetActive(false);
            }

            // Offers skipped for a missing prefab still count here, so the container can be shown
            // with no cards.
            _noActiveOffers.SetActive(activeOffers.Count == 0);
            _container.gameObject.SetActive(activeOffers.Count > 0);
        }

        public void Close()
        {
            _gui.Hide(gameObject);
        }
    }
}
