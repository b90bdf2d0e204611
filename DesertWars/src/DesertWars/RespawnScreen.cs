/*
 * Countdown screen shown while the player waits to respawn. Setup stores the messages, the
 * duration and the callback, then runs a coroutine on the shared update provider. The coroutine
 * fills a progress bar over the duration, shows the last-second message for one real second and
 * then calls the callback. The longer Setup overload also decides whether the statistics block is
 * shown; when it is not, it shows the HUD and marks it as respawning until the countdown ends.
 */
using System.Collections;
using DraviBex.Utils;
using DraviBex.UI;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class RespawnScreen : MonoBehaviour
    {
        [Dependency]
        private UpdateProvider _updateProvider;
        [Dependency]
        private Gui _gui;

        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private Image _progressbar;
        [SerializeField]
        private GameObject _statistics;

        private float _duration = 7f;
        private string _lastSecondMessage = "Get ready!";
        
        private float _startTimestamp;

        private System.Action _onComplete = () => {};
        private Coroutine _countdownCoroutine;

        private bool _showStatisticsScreen;
        private HUD _hud;

        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        void OnDisable()
        {
            KillCountdown();
            _showStatisticsScreen = false;
        }

        public void Setup(string processMessage, string lastSecondMessage, float duration, System.Action onComplete)
        {
            KillCountdown();

            // Unscaled time keeps the bar moving even when Time.timeScale is changed or is zero.
            _startTimestamp = Time.unscaledTime;
            _text.text = processMessage;
            _duration = duration;
            _lastSecondMessage = lastSecondMessage;
            _onComplete = onComplete;

            _progressbar.fillAmount = 0;

            // The coroutine runs on _updateProvider, not on this object, so deactivating the
            // screen does not stop it by itself; OnDisable stops it explicitly through
            // KillCountdown.
            _countdownCoroutine = _updateProvider.StartCoroutine(Countdown());
            _onComplete = onComplete;
        }
        
        public void Setup(string processMessage, string lastSecondMessage, float duration, System.Action onComplete, bool showStatisticsScreen = false)
        {
            _showStatisticsScreen = showStatisticsScreen;
            // With four arguments this call binds to the overload above, because C# prefers the
            // candidate that needs no default parameters, so it does not recurse.
            Setup (processMessage, lastSecondMessage, duration, onComplete);
            if (!_showStatisticsScreen)
            {
                _hud = _gui.Show<HUD>(GuiScreenType.HUD);
                _hud.Respawning = true;
            }
        }

        IEnumerator Countdown()
        {
            _statistics.SetActiveFast(_showStatisticsScreen);
            while (!Mathf.Approximately(_progressbar.fillAmount, 1f))
            {
                var elapsed = Time.unscaledTime - _startTimestamp;
                // Example: with a 7 second duration, the fill is 0.5 after 3.5 seconds. Clamping
                // stops the fill at 1, and that ends the loop.
                _progressbar.fillAmount = Mathf.Clamp01(elapsed / _duration);
                yield return null;
            }

            _text.text = _lastSecondMessage;
            yield return new WaitForSecondsRealtime(1f);

            KillCountdown();
            _showStatisticsScreen = false;
            // _hud keeps the last HUD shown by the longer Setup, and it is cleared here even when
            // the current run showed statistics.
            if (_hud != null)
            {
                _hud.Respawning = false;
            }
            _onComplete();
        }

        private void KillCountdown()
        {
            if (_countdownCoroutine != null)
            {
                _updateProvider.StopCoroutine(_countdownCoroutine);
                _countdownCoroutine = null;
            }
        }
    }
}
