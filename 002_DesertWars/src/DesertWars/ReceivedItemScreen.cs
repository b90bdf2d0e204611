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
    /// <summary>
    /// Lists items gained from a purchase, adding one card per call into _container.
    /// </summary>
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

            // Children already under the container serve as hidden templates; AddOffer clones them
            // by name.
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
            // Instantiate first, then parent with worldPositionStays false so the card takes the
            // container's layout.
            var rip = Instantiate(_moneyPacketPrefab);
            rip.gameObject.SetActive(true);
            rip.transform.SetParent(_container, false);
            rip.ShowBankItem(id);
        }

        public void AddPremiumPacket(string id)
        {
            var rip = Instantiate(_premiumScreenItem);
            rip.gameObject.SetActive(true);
            rip.transform.SetParent(_container, false);
            // Throws KeyNotFoundException when the id is not in PremiumPackDefDict.
            rip.Def = _definitions.PremiumPackDefDict[id];
        }

        public void AddOffer(string id)
        {
            // Offers are matched by bank id, not by offer id; an unknown id gives null and the
            // next line throws.
            var bankCardsDef = _definitions.OfferDefs.FirstOrDefault(x => x.BankId == id);
            // Looks up a direct child named after the offer card; when none exists, nothing is
            // added.
            var trasnform = _container.Find(bankCardsDef.OfferCardName);
            if (trasnform != null)
            {
                var rip = Instantiate(trasnform.GetComponent<OfferScreenItem>());
                rip.gameObject.SetActive(true);
                rip.transform.SetParent(_container, false);
                rip.Def = bankCardsDef;
            }
        }

        public void Close()
        {
            _gui.Close(gameObject);
        }
    }
}
