/*
 * Fills one scoreboard row for a single player. The row shows kills, deaths, item count, name, car
 * and weapon names coloured by rarity, upgrade levels and the car icon, or a waiting placeholder
 * when no player is shown. ShowPlayer with a scoreboard state waits in a coroutine until CarScript
 * can resolve the unit id, but fills the row directly when the object is inactive. The
 * parameterless ShowPlayer fills the row from the local CarScript.Player with zeroed counters.
 * SetUpPlayerInfo can run before Awake, so it injects dependencies itself and sets a flag that
 * makes a later Awake skip its reset to waiting.
 */
using System.Collections;
using System.Collections.Generic;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using TestPlugins.DesertWars.Protobuff;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class MatchPlayerStatistic : MonoBehaviour
    {
        [Dependency] private ScoreboardStateHolder _scoreboardStateHolder;
        [Dependency] private DefinitionsContainer _definitionsContainer;
        [Dependency] private SpritesDatabase _spritesDatabase;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private Rarity _rarity;
        [Dependency] private NamesHolderRegistry _namesHolderRegistry;

        [SerializeField] private Text _fragsText;
        [SerializeField] private Text _deathsText;
        [SerializeField] private Text _cupsText;
        [SerializeField] private Text _levelText;
        [SerializeField] private Text _nicknameText;
        [SerializeField] private TextMeshProUGUI _carName;
        [SerializeField] private TextMeshProUGUI _weaponName;
        [SerializeField] private TextMeshProUGUI _upgradeText;
        [SerializeField] private TextMeshProUGUI _upgrade;

        [SerializeField] private GameObject _selected;
        [SerializeField] private GameObject _waiting;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _teamBand;

        [SerializeField] private Color _playerColor;
        [SerializeField] private Color _enemyColor;

        /// <summary>
        /// Set when SetUpPlayerInfo had to inject dependencies before Awake ran; Awake then keeps
        /// the info already shown instead of switching the row to waiting.
        /// </summary>
        private bool _initedFromOutside;

        void Awake ()
        {
            ContainerHolder.Container.BuildUp(this);
            if (_initedFromOutside)
            {
                return;
            }
            // Until a team is known the band takes the enemy colour.
            Waiting(false);
        }

        /// <summary>
        /// Only the placeholder, the icon and the band colour change; texts from a previously shown
        /// player stay as they were.
        /// </summary>
        public void Waiting(bool isPlayerTeam)
        {
            _waiting.SetActiveFast(true);
            _icon.gameObject.SetActiveFast(false);
            _teamBand.color = isPlayerTeam ? _playerColor : _enemyColor;
        }

        public void ShowPlayer(ScoreboardPlayerState player, bool isPlayerTeam)
        {
            // Cancels a routine still waiting for an earlier player, so only the latest call fills
            // the row.
            StopAllCoroutines();
            // Coroutines cannot be started on an inactive object, so the row is filled immediately
            // instead.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ShowPlayerRoutine(player, isPlayerTeam));
            }
            else
            {
                ShowPlayerInternal(player, isPlayerTeam);
            }
        }

        /// <summary>
        /// Polls once per frame; if the unit's car never appears, the row keeps whatever it showed
        /// before.
        /// </summary>
        private IEnumerator ShowPlayerRoutine(ScoreboardPlayerState player, bool isPlayerTeam)
        {
            while (CarScript.GetByUnitId(player.UnitId) == null)
            {
                yield return null;
            }

            ShowPlayerInternal(player, isPlayerTeam);
        }

        private void ShowPlayerInternal(ScoreboardPlayerState player, bool isPlayerTeam)
        {
            // On the direct path the car may not exist yet; then nothing changes and the row keeps
            // its previous content.
            if (CarScript.GetByUnitId(player.UnitId) == null)
            {
                return;
            }
            _fragsText.text = player.Kills.ToStringFast();
            _deathsText.text = player.Deaths.ToStringFast();
            // The cups column counts the player's Items, the same count the team score sums.
            _cupsText.text = player.Items.Count.ToStringFast();
            _nicknameText.text = _namesHolderRegistry.GetUnitName(player.UnitId);
            _waiting.SetActiveFast(false);
            _icon.gameObject.SetActiveFast(true);
            // Car and weapon definitions are looked up by the ItemId of the car's upgrade def and
            // of its turret weapon; the dictionary indexers throw if an id is absent.
            SetUpPlayerInfo(_definitionsContainer.Defs.CarDefDict[CarScript.GetByUnitId(player.UnitId)._upgradeDef.ItemId],
                CarScript.GetByUnitId(player.UnitId)._upgradeDef,
                _definitionsContainer.Defs.WeaponDefDict[CarScript.GetByUnitId(player.UnitId)._weaponF3DPlayerTurretController2.weapon.ItemId],
                CarScript.GetByUnitId(player.UnitId)._weaponF3DPlayerTurretController2.weapon);
            _teamBand.color = isPlayerTeam ? _playerColor : _enemyColor;
        }

        /// <summary>
        /// Used before any scoreboard state exists: counters read "0", the name comes from
        /// PhotonNetwork.playerName, and CarScript.Player must already be set.
        /// </summary>
        public void ShowPlayer()
        {
            _fragsText.text = "0";
            _deathsText.text = "0";
            _cupsText.text = "0";
            _nicknameText.text = PhotonNetwork.playerName;
            _waiting.SetActiveFast(false);
            SetUpPlayerInfo(_definitionsContainer.Defs.CarDefDict[CarScript.Player._upgradeDef.ItemId],
                CarScript.Player._upgradeDef, 
                _definitionsContainer.Defs.WeaponDefDict[CarScript.Player._weaponF3DPlayerTurretController2.weapon.ItemId],
                CarScript.Player._weaponF3DPlayerTurretController2.weapon);
            
            _icon.gameObject.SetActiveFast(true);
            _teamBand.color = _playerColor;
        }

        public void SetUpPlayerInfo(CarDef carDef, CarUpgradeDef carUpgradeDef, WeaponDef weaponDef, WeaponUpgradeDef weaponUpgradeDef)
        {
            // Any missing dependency means Awake has not injected yet, so injection happens here.
            if (_localizationData == null
                || _spritesDatabase == null 
                || _rarity == null)
            {
                _initedFromOutside = true;
                ContainerHolder.Container.BuildUp(this);    
            }
            
            // show car info
            _carName.text = _localizationData.Get(carDef.Name);
            _carName.color = _rarity.GetRarity(carDef.Rarity).Color;

            // show upgrade info
            _upgrade.text = (carUpgradeDef.Level + 1).ToString();
            // The caption uses the weapon upgrade level, while _upgrade above shows the car
            // upgrade level; both are one-based, so Level 0 is displayed as "1".
            _upgradeText.text = string.Format("{0} {1}", _localizationData.Get("upgrade_caption"), weaponUpgradeDef.Level + 1);

            // show weapon info
            _weaponName.text = _localizationData.Get(weaponDef.Name);
            _weaponName.color = _rarity.GetRarity(weaponDef.Rarity).Color;

            // show icon
            _icon.gameObject.SetActiveFast(true);
            // The row icon always shows the car's icon, never the weapon's.
            _icon.sprite =
                _spritesDatabase.GetSprite(carDef.Icon);
        }
    }
}
