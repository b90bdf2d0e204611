/*
 * Screen that lists items the player has just received. Awake hides every child of the container,
 * and these children serve as templates. Each Add method clones a prefab or a named template,
 * activates the copy, parents it to the container and gives it its definition. Close asks the Gui
 * to close this screen.
 */
using System.Linq;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;

using UnityDI;
using UnityEngine;
using UnityEngine.UI;

using DraviBex.Localization;
using DraviBex.SharedLogic;
using DarkTonic.MasterAudio;

namespace DesertWars
{
    public class ReceivedItemScreen : MonoBehaviour
    {
        [Dependency]
        private Gui _gui;

        [Dependency]
        private Definitions _definitions;
        [Dependency]
        private SpritesDatabase _spritesDatabase;
        [Dependency]
        private LocalizationData _localizationData;

        [SerializeField]
        private ReceivedBankItem _moneyPacketPrefab;
        [SerializeField]
        private PremiumScreenItem _premiumScreenItem;
        [SerializeField]
        private RectTransform _container;

        [SerializeField]
        private ReceivedGenericItem _genericItemPrefab;
        
        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);

            // Hiding the existing children keeps the templates out of sight; AddOffer later looks
            // them up by name and clones them.
            for (int i = 0; i < _container.childCount; i++)
            {
                _container.GetChild(i).gameObject.SetActive(false);
            }

            var buttons = GetComponentsInChildren<Button>(true);

            foreach (var btn in buttons)
            {
                btn.onClick.AddListener(() =>
                {
                    MasterAudio.PlaySound(SoundCatalog.UiClick);
                });
            }
        }

        public void AddMoneyPacket (string id)
        {
            var card = Instantiate(_moneyPacketPrefab);
            card.gameObject.SetActive(true);
            // Passing false keeps the prefab's local position, rotation and scale rather than its
            // world position, so the container's layout places the card.
            card.transform.SetParent(_container, false);
            card.ShowBankItem(id);
        }

        public void AddPremiumPacket(string id)
        {
            var card = Instantiate(_premiumScreenItem);
            card.gameObject.SetActive(true);
            card.transform.SetParent(_container, false);
            // The dictionary indexer throws KeyNotFoundException if the id has no premium pack
            // definition.
            card.Def = _definitions.PremiumPackDefDict[id];
        }

        public void AddOffer(string id)
        {
            var offerDef = _definitions.OfferDefs.FirstOrDefault(x => x.BankId == id);
            // Transform.Find matches a child by name, and Unity names clones with a "(Clone)"
            // suffix, so earlier copies do not shadow the template. When no child has the offer's
            // card name, nothing is added.
            var template = _container.Find(offerDef.OfferCardName);
            if (template != null)
            {
                var card = Instantiate(template.GetComponent<OfferScreenItem>());
                card.gameObject.SetActive(true);
                card.transform.SetParent(_container, false);
                card.Def = offerDef;
            }
        }

        public void Close()
        {
            _gui.Close(gameObject);
        }
    }
}
