/*
 * Drives the in-match heads-up display: team scores, health and barrier bars, ammo, status and
 * countdown text, effect icons, the kill feed and the two team rosters. Awake injects the
 * dependencies and subscribes OnScoreboardUpdated to the scoreboard holder. Each scoreboard update
 * re-sorts unit ids into player and enemy lists and starts one coroutine per visible roster slot
 * to fill in its car icon, item count and respawn marker. Update runs every frame, fading the
 * score backgrounds and turning the GUI raycasters on only while a dialog is visible; OnDisable
 * and OnDestroy turn them back on. Other game code pushes values in through the public setters and
 * methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using TestPlugins.DesertWars.Protobuff;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DesertWars
{
#pragma warning disable 0649
public class HUD : MonoBehaviour
{
	[Header("Scores")]
	public GameObject scoresGroup;

	[SerializeField]
	TeamPoints _playerTeam;

	[SerializeField]
	TeamPoints _enemyTeam;

	[SerializeField]
	Image _playerScoreBackground;

	[SerializeField]
	Image _enemyScoreBackground;

	[SerializeField]
	Material _myTeamMaterial;

	[SerializeField]
	Material _enemyTeamMaterial;

    /// <summary>
    /// Last points set per side by SetPoints; Update reads these every frame to choose the score
    /// background alpha.
    /// </summary>
    int _playerScore = 0;

	int _enemyScore = 0;

    [Header("Health")] public GameObject _healthBarGroup;

	[SerializeField] Image _healthBar;

	[SerializeField] Image _armorBar;

	[SerializeField] Image _barrier;

	[SerializeField] HorizontalLayoutGroup _barsLayout;

	[SerializeField] GameObject[] _bars;

	[SerializeField] TextMeshProUGUI _currentHealth;

	[SerializeField] TextMeshProUGUI _maxHealth;

	[SerializeField] RadialHealthBarWidget _radialHealthBar;

	[SerializeField] private Image _healthBase;

    [Header("Messages")]
    [SerializeField] TextMeshProUGUI _statusLine;

	[SerializeField] TextMeshProUGUI _bigText;

	[SerializeField] TextMeshProUGUI _countdownText;

    [Header("Input")] public GameObject _movementButtons;

	[SerializeField] GameObject _movementJoystick;

    [Header("Barrel")] public GameObject _barrelCounter;

	[SerializeField] TextMeshProUGUI _barrelCounterText;

    [Header("Ammo")]

	public GameObject ammoBlock;

	[SerializeField] Image _ammo;

	[SerializeField] Image _reload;

	[SerializeField] GameObject[] _ammoBars;

    [Header("Effects")] public GameObject effectsBlock;

	[SerializeField] EffectIcon _effectIconPrefab;

	[Dependency] Gui _gui;

	[Dependency] ScoreboardStateHolder _scoreboardStateHolder;

	[Dependency] DefinitionsContainer _definitionsContainer;

	[Dependency] CarsModule _carsModule;

	[Dependency] LocalizationData _localizationData;

	[Dependency] GrabPointsGameMode _gameMode;

    [SerializeField] UnityEngine.U2D.SpriteAtlas _spritesDatabase;

	[SerializeField] GameObject _grabPointsPanel;

	[Header("Skirmish")]
	[SerializeField] GameObject _skirmishPanel;

	[SerializeField] TMPro.TextMeshProUGUI _skirmishDescription;

    List<EffectIcon> effectIcons = new List<EffectIcon>();

    StringBuilder _stringBuilder = new StringBuilder();

    Sequence _bigTextTween;

	Sequence _statusLineTween;

	Sequence _countdownTextTween;

	[Header("Effects")] public GameObject statsButton;

	[SerializeField] private CanvasGroup _controlsGroup;

	[SerializeField] private CanvasGroup _menuButton;

	/// <summary>
	/// Unit ids shown in the player-side roster, in slot order; OnScoreboardUpdated maintains the
	/// list and the roster coroutines read it by index.
	/// </summary>
	List<int> _playerTeamIds = new List<int>();

	List<int> _enemyTeamIds = new List<int>();

	[SerializeField] KillFeed _killFeed;

	[Header("Team panels")] public Image[] _playerTeamIcons;

	public TMPro.TextMeshProUGUI[] _playerTeamCubes;

	public Image[] _enemyTeamIcons;

	public TMPro.TextMeshProUGUI[] _enemyTeamCubes;

	[SerializeField] GameObject[] _playerTeamOnRespawn;

	[SerializeField] GameObject[] _enemyTeamOnRespawn;

	private int _maxHealthPoints;

	/// <summary>
	/// Health units one bar segment stands for; SetMaxHealth divides and takes the remainder by
	/// this, so it must stay above zero.
	/// </summary>
	private int healthPerBar = 50;

	/// <summary>
	/// Resets roster slots to the empty icon, hidden respawn marker and zero item count, up to the
	/// shortest of the arrays the loop checks. It then puts the local player's active car icon in
	/// slot 0, refills the rosters from the current id lists if the HUD object is active, and
	/// destroys all effect icons.
	/// </summary>
	public void ClearHud()
	{
		for(int i = 0; i < _playerTeamIcons.Length && i < _enemyTeamIcons.Length && i < _playerTeamOnRespawn.Length &&
		    i < _playerTeamOnRespawn.Length && i < _playerTeamCubes.Length && i < _enemyTeamCubes.Length; i++)
		{
			_playerTeamIcons[i].sprite = _spritesDatabase.GetSprite("hud_car_noicon");
			_enemyTeamIcons[i].sprite = _spritesDatabase.GetSprite("hud_car_noicon");
			_playerTeamOnRespawn[i].SetActiveFast(false);
			_enemyTeamOnRespawn[i].SetActiveFast(false);
			_playerTeamCubes[i].text = 0.ToStringFast();
			_enemyTeamCubes[i].text = 0.ToStringFast();
			_killFeed.ClearFeed();
		}

		// Slot 0 of the player roster always shows the local player's active car; sprite names are
		// "hud_" plus the car definition's Icon.
		_playerTeamIcons[0].sprite = _spritesDatabase.GetSprite("hud_" + _definitionsContainer.Defs.CarDefDict[_carsModule.ActiveCarId].Icon);
		
		// StartCoroutine fails on an inactive object, so the roster refresh is skipped while the
		// HUD is hidden.
		if (gameObject.activeSelf)
		{
			SetTeamPanels(_playerTeamIds, _playerTeamIcons, _playerTeamCubes, _playerTeamOnRespawn);
			SetTeamPanels(_enemyTeamIds, _enemyTeamIcons, _enemyTeamCubes, _enemyTeamOnRespawn);			
		}
		
		RemoveAllEffects();
	}

    /// <summary>
    /// Dependency fields stay null until BuildUp runs, so every line below that touches
    /// _scoreboardStateHolder or _gui depends on it running first.
    /// </summary>
    void Awake()
    {
        ContainerHolder.Container.BuildUp(this);
	    _bigTextTween = DOTween.Sequence();
	    _statusLineTween = DOTween.Sequence();
	    _countdownTextTween = DOTween.Sequence();

	    _scoreboardStateHolder.OnUpdateState += OnScoreboardUpdated;
	    _flowPropertyId = Shader.PropertyToID("_Flow");

		// Cached so Update can toggle raycasting on both the main and popup canvases each frame.
		_graphicRaycaster = _gui.Canvas.GetComponent<GraphicRaycaster>();
		_graphicRaycasterPopups = _gui.PopUpCanvas.GetComponent<GraphicRaycaster>();

		// In skirmish the rosters are not filled here; they wait for the first OnUpdateState
		// event.
		if (GameModePicker.GameMode != GameMode.Skirmish)
			OnScoreboardUpdated();
    }

	/// <summary>
	/// Reads the saved "Input" preference each time the HUD is shown: 0 shows the movement buttons,
	/// 1 the joystick, and any other value hides both.
	/// </summary>
	private void OnEnable()
	{
		var inputType = PlayerPrefs.GetInt("Input", 0);
		_movementButtons.SetActive(inputType == 0);
		_movementJoystick.SetActive(inputType == 1);
	}

	/// <summary>
	/// Restores raycasting on both canvases, since Update may have left them off while the HUD was
	/// running.
	/// </summary>
	private void OnDisable()
	{
		if (_graphicRaycasterPopups != null)
		{
			_graphicRaycasterPopups.enabled = true;
		}

		if (_graphicRaycaster != null)
		{
			_graphicRaycaster.enabled = true;
		}
	}

	void OnDestroy()
	{
		if (_graphicRaycasterPopups != null)
		{
			_graphicRaycaster.enabled = _graphicRaycasterPopups.enabled = true;
		}

		if (_scoreboardStateHolder != null)
			_scoreboardStateHolder.OnUpdateState -= OnScoreboardUpdated;

		if (_radialHealthBar != null)
		{
			_radialHealthBar.SetColor(Color.white);
		}
    }

	/// <summary>
	/// Puts every scoreboard player with a nonzero team into the player or enemy id list by
	/// comparing against the local player's team. It also removes that player from the other list,
	/// so a team switch moves the unit across. It then drops ids no longer on the scoreboard. List
	/// order is the order units were first seen, which fixes each unit's roster slot.
	/// </summary>
	private void OnScoreboardUpdated()
	{
		SetPlayerBarrels(_scoreboardStateHolder.GetScore(PhotonNetwork.player.ID));
		foreach (var player in _scoreboardStateHolder.State.Players)
		{
			// Team 0 players are placed in neither roster.
			if (player.Team == 0) continue;
			if (CarScript.PlayerTeam == player.Team)
			{
				if (!_playerTeamIds.Contains(player.UnitId))
				{
					_playerTeamIds.Add(player.UnitId);
				}
				// Stepping i back after RemoveAt keeps the element that slid into position i from
				// being skipped; the same pattern is used in the loops below.
				for (int i = 0; i < _enemyTeamIds.Count; i++)
				{
					if (_enemyTeamIds[i] == player.UnitId)
					{
						_enemyTeamIds.RemoveAt(i);
						i--;
					}
				}
			}
			else
			{
				if (!_enemyTeamIds.Contains(player.UnitId))
				{
					_enemyTeamIds.Add(player.UnitId);
				}
				for (int i = 0; i < _playerTeamIds.Count; i++)
				{
					if (_playerTeamIds[i] == player.UnitId)
					{
						_playerTeamIds.RemoveAt(i);
						i--;
					}
				}
			}
		}

		// Second pass prunes units that have left the scoreboard entirely.
		for (int i = 0; i < _playerTeamIds.Count; i++)
		{
			if (!_scoreboardStateHolder.State.Players.Any(x => x.UnitId == _playerTeamIds[i]))
			{
				_playerTeamIds.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < _enemyTeamIds.Count; i++)
		{
			if (!_scoreboardStateHolder.State.Players.Any(x => x.UnitId == _enemyTeamIds[i]))
			{
				_enemyTeamIds.RemoveAt(i);
				i--;
			}
		}

		// Three roster slots per team are expected. Extra ids are only logged, and SetTeamPanels
		// gives slots only to as many ids as there are respawn markers.
		if (_playerTeamIds.Count > 3)
		{
			Debug.LogError($"_playerTeamIds.Count > 3");
		}

		if (_enemyTeamIds.Count > 3)
		{
			Debug.LogError($"_enemyTeamIds.Count > 3");
		}

		if (gameObject.activeSelf)
		{
			SetTeamPanels(_playerTeamIds, _playerTeamIcons, _playerTeamCubes, _playerTeamOnRespawn);
			SetTeamPanels(_enemyTeamIds, _enemyTeamIcons, _enemyTeamCubes, _enemyTeamOnRespawn);
		}
	}

	/// <summary>
	/// Finds the killer and victim on the scoreboard and their car definitions through their unit
	/// ids, then adds a feed entry coloured by whether the killer is on the local player's team.
	/// First throws if either unit has no scoreboard entry. Skirmish shows no kill feed.
	/// </summary>
	public void OnKill(int damagerViewId, int targetViewId)
	{
		if (GameModePicker.GameMode == GameMode.Skirmish)
			return;

		var killer = _scoreboardStateHolder.State.Players.First(p => p.UnitId == damagerViewId.GetUnitId());
		var victim = _scoreboardStateHolder.State.Players.First(p => p.UnitId == targetViewId.GetUnitId());

		var killerDef =
			_definitionsContainer.Defs.CarDefDict[CarScript.GetByUnitId(damagerViewId.GetUnitId())._upgradeDef.ItemId];
		var victimDef =
			_definitionsContainer.Defs.CarDefDict[CarScript.GetByUnitId(targetViewId.GetUnitId())._upgradeDef.ItemId];

		_killFeed.OnKill(killer.Team == CarScript.Player.Team,
			_spritesDatabase.GetSprite("killfeed_" + killerDef.Icon),
			_spritesDatabase.GetSprite("killfeed_" + victimDef.Icon));
	}

    public void SetPlayerBarrels(int counter)
    {
        _barrelCounterText.text = counter.ToStringFast();
	}

	/// <summary>
	/// Starts one coroutine per slot, up to the smaller of the id count and the slot count; slots
	/// beyond that keep whatever they showed before.
	/// </summary>
	void SetTeamPanels(List<int> ids, Image[] icons, TextMeshProUGUI[] cubeTexts, GameObject[] spawnTimers)
	{
		for (int i = 0; i < Mathf.Min(ids.Count, spawnTimers.Length); i++)
		{
			StartCoroutine(SetItemInTeamPanel(i, ids, icons, cubeTexts, spawnTimers));
		}
	}
	
	/// <summary>
	/// Retries every frame while the unit has a scoreboard entry but no car object yet, showing the
	/// respawn marker meanwhile. It stops quietly if the list shrank below this index or the unit
	/// left the scoreboard. Once a car exists, it shows the marker only if the car is dead, sets
	/// the icon from the car's definition and shows the unit's item count.
	/// </summary>
	IEnumerator SetItemInTeamPanel(int index, List<int> ids, Image[] icons, TextMeshProUGUI[] cubeTexts, GameObject[] spawnTimers)
	{
		ScoreboardPlayerState state;
		CarScript carScript;
		while (true)
		{
			// ids is read again after every frame because OnScoreboardUpdated may have changed it
			// while this coroutine waited.
			yield return null;
			
			if (index >= ids.Count) yield break;
			state = _scoreboardStateHolder.State.Players.FirstOrDefault(p => p.UnitId == ids[index]);
			if (state == null) yield break;
			carScript = CarScript.GetByUnitId(state.UnitId);
			if (carScript != null) break;
			
			spawnTimers[index].SetActiveFast(true);
		}

		spawnTimers[index].SetActiveFast(!carScript.damageable.isAlive);

		var carUpgradeDef = carScript._upgradeDef;
		var carDef = _definitionsContainer.Defs.CarDefDict[carUpgradeDef.ItemId];

		icons[index].sprite = _spritesDatabase.GetSprite("hud_" + carDef.Icon);

	    cubeTexts[index].text = state.Items.Count.ToStringFast();
	}

	/// <summary>
	/// Showing points switches to the grab-points layout and hides the skirmish panel. Points for
	/// any team other than the local player's go to the enemy display.
	/// </summary>
	public void SetPoints(Team team, int points)
	{
		_barrelCounter.SetActive(true);
		_grabPointsPanel.SetActive(true);
		_skirmishPanel.SetActive(false);

		var myTeam = CarScript.PlayerTeam;
		if (team == myTeam)
		{
			_playerTeam.SetPoints(points);
			_playerScore = points;
		}
		else
		{
			_enemyTeam.SetPoints(points);
			_enemyScore = points;
		}
	}

	/// <summary>
	/// The localized "WaitingForPlayers" string is formatted with the current and total player
	/// counts as arguments 0 and 1.
	/// </summary>
	public void SetSkirmishPlayers(int currentPlayers, int totalPlayers)
	{
		_barrelCounter.SetActive(false);
		_grabPointsPanel.SetActive(true);
		_skirmishPanel.SetActive(true);
		_skirmishDescription.text = string.Format(_localizationData.Get("WaitingForPlayers"), currentPlayers, totalPlayers);
	}

    public bool HealthVisible
    {
        get { return _healthBarGroup.activeSelf; }
        set { _healthBarGroup.SetActive(value); }
    }

	/// <summary>
	/// Hides the controls and makes them non-interactable while respawning; alpha alone would leave
	/// them clickable.
	/// </summary>
	public bool Respawning
	{
		set
		{
			_controlsGroup.alpha = value ? 0f : 1f;
			_controlsGroup.interactable = !value;
		}
	}

	/// <summary>
	/// Takes a 0–1 fraction; sizeDelta.x runs from minus the parent width (empty) to 0 (full), so
	/// with a parent 200 wide, 0.25 gives -150.
	/// </summary>
	public float Health
	{
		set
		{
			var sizeDelta = _healthBar.rectTransform.sizeDelta;
			var width = _healthBar.transform.parent.GetComponent<RectTransform>().rect.width;
			sizeDelta.x = Mathf.Lerp(-width, 0, value);
			_healthBar.rectTransform.sizeDelta = sizeDelta;
		}
	}

	/// <summary>
	/// Uses the same width mapping as Health, and a value of exactly 0 also makes the barrier fully
	/// transparent. Nothing happens if no barrier image is assigned.
	/// </summary>
	public float Barrier
	{
		set
		{
			if (_barrier != null)
			{
				var sizeDelta = _barrier.rectTransform.sizeDelta;
				var rect = _barrier.transform.parent.GetComponent<RectTransform>().rect;
				var width = rect.width;

				var color = _barrier.color;
				if (value == 0)
				{
					color.a = 0f;
				}
				else
				{
					color.a = 1f;
				}

				_barrier.color = color;

				sizeDelta.x = Mathf.Lerp(-width, 0, value);
				_barrier.rectTransform.sizeDelta = sizeDelta;
			}
		}
	}

    public float AmmoPercent
    {
        set { _ammo.fillAmount = value; }
    }

    public float ReloadPercent
    {
        set { _reload.fillAmount = value; }
    }

    /// <summary>
    /// Shows "/ max", then sizes the segmented bar: one segment per healthPerBar, plus one for any
    /// remainder. For 120 health the remainder is 20, so three segments are used, the missing share
    /// is 1 - 20/50 = 0.6, and the layout spacing becomes 0.6 × (layout width / 3).
    /// </summary>
    public void SetMaxHealth(int health)
    {
	    // The shared builder is reused instead of building a new string on each call; setting
	    // Length to 0 drops the previous text.
	    _stringBuilder.Length = 0;
	    _stringBuilder.ConcatFormat("/ {0}", health);
	    if (_maxHealth != null)
		    _maxHealth.SetText(_stringBuilder);

	    _maxHealthPoints = health;

		int remainder = (health % healthPerBar);
		int numberOfBars = 0;
		if (remainder == 0)
		{
			numberOfBars = (health / healthPerBar);
			_barsLayout.spacing = 0f;
		} else {
			numberOfBars = ((health - remainder) / healthPerBar + 1);

			var rect = ((RectTransform)_barsLayout.transform).rect;
			float missingShare = 1.0f - (remainder) * 1.0f / healthPerBar;
			_barsLayout.spacing = (rect.width / numberOfBars) * missingShare;
		}

	    // Segments past the computed count are hidden; if more are needed than exist, all of them
	    // are shown.
	    for (int i = 0; i < _bars.Length; i++)
		    _bars[i].SetActive(i < numberOfBars);
	}

	public void SetCurrentHealth(int health)
    {
        _stringBuilder.Length = 0;
        _stringBuilder.Append(health);
        if (_currentHealth != null)
            _currentHealth.SetText(_stringBuilder);
    }

    /// <summary>
    /// Shows the first ammo indicators up to the given count and hides the rest.
    /// </summary>
    public void SetMaxAmmo(int ammo)
    {
        for (int i = 0; i < _ammoBars.Length; i++)
            _ammoBars[i].SetActive(i < ammo);
    }

    public void SetStatusText(string text)
    {
	    ChangeWithTween(ref _statusLineTween, _statusLine, text);
    }

    public void SetBigText(string text, float delay = 0)
    {
        ChangeWithTween(ref _bigTextTween, _bigText, text, delay);
    }

    public void SetCountdownTick(string text)
    {
        ChangeWithTween(ref _countdownTextTween, _countdownText, text);
    }

    public void SetCountdownTick(string text, bool isMyTeam)
    {
	    _countdownText.fontSharedMaterial = isMyTeam ? _myTeamMaterial : _enemyTeamMaterial;
	    ChangeWithTween(ref _countdownTextTween, _countdownText, text);
    }

    /// <summary>
    /// Only a changed text restarts the pop. The running sequence is killed, then a new one waits
    /// the optional delay, scales the label to 1.5 in 0.05 s and back to 1 in 0.2 s. Passing the
    /// same text again does nothing, so per-frame calls don't restart the animation.
    /// </summary>
    void ChangeWithTween(ref Sequence sequence, TextMeshProUGUI label, string text, float delay = 0)
    {
        if (label.text != text)
        {
            label.text = text;
            if (sequence != null)
            {
                sequence.Kill();
            }
            sequence = DOTween.Sequence();
            sequence.SetDelay(delay)
                .Append(label.transform.DOScale(1.5f, 0.05f))
                .Append(label.transform.DOScale(1f, 0.2f))
                .Play();
        }
    }

    /// <summary>
    /// Toggles the statistics screen: opens it if this HUD has none recorded, otherwise closes it
    /// and forgets the reference.
    /// </summary>
    public void ShowStats()
    {
	    if (_matchStatisticScreen == null)
	    {
		    _matchStatisticScreen = _gui.Show<MatchStatisticScreen>(GuiScreenType.MatchStatisticScreen, false);
	    }
	    else
	    {
		    _gui.Close<MatchStatisticScreen>();
		    _matchStatisticScreen = null;
	    }
    }

    public void GotoMainMenu()
    {
        BackButtonHandler.ExitToMenuDialog();
    }

    public void ResetCar()
    {
        CarScript.ResetVehicle();
    }

    /// <summary>
    /// Clones the template icon under the template's own parent and resets the scale and position
    /// that reparenting can change. It then activates the clone and records it so RemoveEffect can
    /// find it by effect.
    /// </summary>
    public void AddEffect(Effect e)
    {
        EffectIcon icon = GameObject.Instantiate(_effectIconPrefab);

        icon.transform.SetParent(_effectIconPrefab.transform.parent);
        icon.transform.localScale = Vector3.one;
        icon.transform.localPosition = Vector3.zero;
        icon.gameObject.SetActive(true);

        icon.SetEffect(e);
        effectIcons.Add(icon);
    }

    /// <summary>
    /// Removes only the first icon tracked for this effect; if AddEffect ran twice for it, one icon
    /// remains.
    /// </summary>
    public void RemoveEffect(Effect e)
    {
        EffectIcon icon = effectIcons.FirstOrDefault(i => i.effect == e);
        if (icon != null)
        {
            effectIcons.Remove(icon);
            GameObject.Destroy(icon.gameObject);
        }
    }

    /// <summary>
    /// Destroys every tracked icon and empties the list; the template is never added to the list,
    /// so it is kept.
    /// </summary>
    public void RemoveAllEffects()
    {
        foreach (var icon in effectIcons)
        {
            GameObject.Destroy(icon.gameObject);
        }

        effectIcons.Clear();
    }

    int _flowPropertyId;

	private MatchStatisticScreen _statsScreen;
	private MatchStatisticScreen _matchStatisticScreen;
	private UnityEngine.UI.GraphicRaycaster _graphicRaycaster;
	private UnityEngine.UI.GraphicRaycaster _graphicRaycasterPopups;

	/// <summary>
	/// Sets the score background alpha: hidden below 9, pulsing at exactly 9, solid above.
	/// PingPong(Time.time, 1) rises from 0 to 1 over one second and falls back, so the pulse only
	/// animates because Update calls this every frame.
	/// </summary>
	private void UpdateScoreBackground(Image image, int score)
    {
	    var currentColor = image.color;
	    if (score < 9)
	    {
		    image.color = new Color(currentColor.r, currentColor.g, currentColor.b, 0f);
	    }
	    else if (score == 9)
	    {
		    var alpha = Mathf.PingPong(Time.time, 1f);
		    image.color = new Color(currentColor.r, currentColor.g, currentColor.b, alpha);
	    }
	    else
	    {
		    image.color = new Color(currentColor.r, currentColor.g, currentColor.b, 1f);
		    
	    }
    }

	/// <summary>
	/// Raycasting on the main and popup canvases is enabled only while the GUI reports a visible
	/// dialog.
	/// </summary>
	void Update()
	{
		UpdateScoreBackground(_enemyScoreBackground, _enemyScore);
		UpdateScoreBackground(_playerScoreBackground, _playerScore);

		var dialogVisible = _gui.AnyVisibleDialog;
		_graphicRaycaster.enabled = dialogVisible;
		_graphicRaycasterPopups.enabled = dialogVisible;
	}
	
	/// <summary>
	/// Shows the text as big text after 2 seconds and clears it 4 seconds later.
	/// </summary>
	public void ShowHint(string text)
	{
		StartCoroutine(DoShowHint(text, 4.0f, 2.0f));
	}

	IEnumerator DoShowHint(string text, float duration, float delay)
	{
		yield return new WaitForSeconds(delay);
		SetBigText(text);
		yield return new WaitForSeconds(duration);
		SetBigText(string.Empty);
	}
}
}
