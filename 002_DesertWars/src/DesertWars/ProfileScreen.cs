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
            ContainerHolder.Container.BuildUp(this);

            var buttons = GetComponentsInChildren<Button>(true);
            foreach (var b in buttons)
            {
                b.onClick.AddListener(() => DarkTonic.MasterAudio.MasterAudio.PlaySound("UiClick"));
            }
        }

        /// <summary>
        /// Converts meters to miles for the localized format, e.g. 16093 m -&gt; 16.093 km -&gt;
        /// 10.0 miles.
        /// </summary>
        private string FormatTravelledDistance(int distanceMeters)
        {
            var distanceKm = distanceMeters / 1000f;
            // 1.60934 is kilometers per mile.
            return string.Format(_localizationData.Get("distance_in_miles"), distanceKm / 1.60934f);
        }

        public void Close()
        {
            _gui.Hide(gameObject, false);
        }
    }
}
