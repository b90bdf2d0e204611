/*
 * Fills a profile panel each time it is enabled with the player's name, level, honor points, kill
 * and death counts, kill-death ratio, travelled distance, played games and both currency balances.
 * Awake injects the dependencies and, in Unity's order, runs before the first OnEnable, so the
 * modules are set when OnEnable reads them. Numbers use the invariant culture, and the distance
 * goes through a localized format string. Values are read once per enable, so the panel does not
 * update while it stays open.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityDI;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using DraviBex.Localization;


namespace DesertWars
{
    public class ProfileScreen : MonoBehaviour
    {
        [Dependency]
        private Gui _gui;
        [Dependency]
        private ExperienceModule _experienceModule;
        [Dependency]
        private LocalizationData _localizationData;
        [Dependency]
        private PlayerIdentity _playerIdentity;
        [Dependency]
        private DesertWarsLeaderboardModule _leaderboardModule;
        [Dependency]
        private GameStatisticsModule _gameStatisticsModule;
        [Dependency]
        private MoneyModule _moneyModule;

        [SerializeField] private Text _playerName;
        [SerializeField] private Text _level;
        [SerializeField] private Text _cups;
        [SerializeField] private Text _totalKills;
        [SerializeField] private Text _totalDeaths;
        [SerializeField] private Text _killDeathCoeff;
        [SerializeField] private Text _travelledDistance;
        [SerializeField] private Text _playedGames;
        [SerializeField] private Text _credits;
        [SerializeField] private Text _crystalls;

        private void Awake()
        {
            // This must run before OnEnable reads the injected modules, or those fields stay null.
            ContainerHolder.Container.BuildUp(this);

            var buttons = GetComponentsInChildren<Button>(true);
            // The true argument also collects buttons that are inactive now, so every button gets
            // the click sound once, because Awake runs only once.
            foreach (var b in buttons)
            {
                b.onClick.AddListener(() => DarkTonic.MasterAudio.MasterAudio.PlaySound("UiClick"));
            }
        }

        private void OnEnable()
        {
            _playerName.text = _playerIdentity.PlayerName;
            _level.text = _experienceModule.Level.ToString(CultureInfo.InvariantCulture);
            _cups.text = _leaderboardModule.HonorPoints.ToString(CultureInfo.InvariantCulture);

            // The same two values feed the counts and the ratio, e.g. 7 kills and 2 deaths show
            // 3.50.
            var kills = _gameStatisticsModule.TotalKills;
            var deaths = _gameStatisticsModule.TotalDeaths;
            _totalKills.text = kills.ToString(CultureInfo.InvariantCulture);
            _totalDeaths.text = deaths.ToString(CultureInfo.InvariantCulture);
            // With no deaths yet the ratio is the kills themselves.
            _killDeathCoeff.text = (deaths == 0 ? kills : kills / (float)deaths).ToString("0.00", CultureInfo.InvariantCulture);
            _travelledDistance.text = FormatTravelledDistance(_gameStatisticsModule.TravelledDistance);
            _playedGames.text = _gameStatisticsModule.PlayedGames.ToString(CultureInfo.InvariantCulture);

            _credits.text = _moneyModule.Ingame.ToString(CultureInfo.InvariantCulture);
            _crystalls.text = _moneyModule.Real.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts meters to miles for the localized format, e.g. 16093 m -&gt; 16.093 km -&gt;
        /// 10.0 miles.
        /// </summary>
        private string FormatTravelledDistance(int distanceMeters)
        {
            // The float literal keeps the fraction, so 500 m gives 0.5 km rather than 0.
            var distanceKm = distanceMeters / 1000f;
            // 1.60934 is kilometers per mile.
            return string.Format(_localizationData.Get("distance_in_miles"), distanceKm / 1.60934f);
        }

        public void Close()
        {
            // The Gui hides the panel, and OnEnable fills the values again the next time the panel
            // becomes active.
            _gui.Hide(gameObject, false);
        }
    }
}
