/*
 * A networked pickup that any car can collect and that the master client can drop again. A local
 * car touching its trigger sends a pickup RPC through the server. Every client then hides the
 * item, tints its light by team, reports the pickup and disables the object after a delay. Drop
 * re-enables the item on all clients at a new position with a random impulse. Two static sets
 * track the enabled and disabled items, and they are kept up to date in OnEnable, OnDisable and
 * OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DesertWars;
using DraviBex.QualitySwitcher;
using DraviBex.SharedLogic.Modules;
using TestPlugins.DesertWars.Protobuff;
using UnityDI;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof (PhotonView))]
public class PickupItem : Photon.MonoBehaviour, IPunObservable {
    [Dependency] private BattleResultsCollector _battleResultsCollector;
    [Dependency] private ScoreboardStateHolder _scoreboardStateHolder;
    [Dependency] private PhotonServerInterface _photonServerInterface;
    [Dependency] private QualitySettingsManager _qualitySettingsManager;
    [Dependency] private ExperienceModule _expModule;
    [Dependency] private GrabPointsGameMode _grabPointsGameMode;
    [SerializeField] private AudioClip _pickupSound;
    [SerializeField] private Transform _pickupEffectPrefab;
    [SerializeField] private GameObject _model;
    [SerializeField] private GameObject _trigger;
    [SerializeField] private Rigidbody _rigidbody;
    [SerializeField] private float _impulse = 1000;
    [SerializeField] private float _sideImpulseCoeff = 0.33f;

    [SerializeField] private ParticleSystem _light;
    [SerializeField] private Transform _lightLowQuality;
    [SerializeField] private PickableLightRay _lightLowQualityRay;
    [SerializeField] private Color _baseColor;
    [SerializeField] private Color _pickupColorBlue;
    [SerializeField] private Color _pickupColorRed;
    [SerializeField] private Gradient _baseGrad;
    [SerializeField] private Gradient _blueGrad;
    [SerializeField] private Gradient _redGrad;

    private int maxLightAlpha = 100;

    /// <summary>
    /// This set holds disabled items, including carried ones. OnEnable removes an item and
    /// OnDisable adds it.
    /// </summary>
    public static HashSet<PickupItem> DisabledPickupItems = new HashSet<PickupItem>();
    public static HashSet<PickupItem> AllPickupItems = new HashSet<PickupItem>();

    public Action OnDrop = () => { };

    [NonSerialized] public bool isPickedUp;
    private bool wasGrounded;
    private Team pickedUpTeam;

    [NonSerialized]
    public bool SentPickup = false;

    /// <summary>
    /// Finds the first scoreboard player whose item list contains this item's view ID and returns
    /// that player's unit ID. It returns null when nobody holds the item.
    /// </summary>
    public int? OwnerId {
        get {
            var result = _scoreboardStateHolder.State.Players.FirstOrDefault(
                plr => plr.Items.Contains(photonView.viewID));
            if (result == null) {
                return null;
            }

            return result.UnitId;
        }
    }

    public bool IsGrounded() {
        // An item moving slower than 0.1 units per second counts as grounded.
        return _rigidbody.velocity.magnitude < 0.1f;
    }

    public void Update() {
        var grounded = IsGrounded();

        if (grounded && !isPickedUp) {
            // The light is reset to invisible at the moment the item lands, so it always fades in
            // from zero.
            if (!wasGrounded) {
                _light.startColor = new Color(1, 1, 1, 0);
                _lightLowQuality.localScale = new Vector3(1, 0, 1);
            }

            var alpha = new Color(1, 1, 1, 0.8f);
            // Because the lerp uses deltaTime each frame, the light approaches 0.8 alpha gradually
            // instead of snapping to it.
            _light.startColor = Color.Lerp(_light.startColor, alpha, Time.deltaTime);
            _lightLowQuality.localScale = Vector3.Lerp(_lightLowQuality.localScale, Vector3.one, Time.deltaTime);
        }

        if (isPickedUp) {
            // Once the item is picked up, the particle light fades out twice as fast as the
            // low-quality ray shrinks.
            _light.startColor = Color.Lerp(_light.startColor, new Color(1, 1, 1, 0), Time.deltaTime * 2);
            _lightLowQuality.localScale = Vector3.Lerp(_lightLowQuality.localScale, new Vector3(1, 0, 1), Time.deltaTime);
        }

        wasGrounded = grounded;
    }

    private void Awake() {
        ContainerHolder.Container.BuildUp(this);
        // Only one light is active. The low-quality ray is used at VeryLow quality and the
        // particle light at every other level.
        _light.gameObject.SetActive(_qualitySettingsManager.CurrentQuality != QualityLevel.VeryLow);
        _lightLowQuality.gameObject.SetActive(_qualitySettingsManager.CurrentQuality == QualityLevel.VeryLow);
    }

    private void SetMainLightColor(Gradient grad) {
        var colorOverLifetime = _light.colorOverLifetime;
        colorOverLifetime.enabled = true;
        colorOverLifetime.color = grad;
    }

    /// <summary>
    /// Enabling resets the pickup visuals and the yellow/base colours. This matters because the
    /// same object is reused after each drop.
    /// </summary>
    private void OnEnable() {
        wasGrounded = false;
        isPickedUp = false;
        _trigger.SetActive(true);
        _model.SetActive(true);
        _light.startColor = new Color(1, 1, 1, 0);
        _lightLowQuality.localScale = new Vector3(1, 0, 1);
        SetMainLightColor(_baseGrad);
        _lightLowQualityRay.SetColor(Color.yellow);

        AllPickupItems.Add(this);
        if (DisabledPickupItems.Contains(this)) {
            DisabledPickupItems.Remove(this);
        }
    }

    private void OnDisable() {
        if (AllPickupItems.Contains(this)) {
            AllPickupItems.Remove(this);
        }

        // In Unity, OnDisable runs before OnDestroy, so a destroyed item is added here first and
        // then removed again in OnDestroy.
        DisabledPickupItems.Add(this);
    }

    private void OnDestroy() {
        if (DisabledPickupItems.Contains(this)) {
            DisabledPickupItems.Remove(this);
        }
    }

    public void OnTriggerEnter(Collider other) {
        var root = other.transform.root;
        Damageable damageable = root.GetComponent<Damageable>();
        // Only a living Damageable root can collect the item, so wrecked cars are ignored.
        if (damageable == null || Mathf.Approximately(damageable.Health, 0)) {
            return;
        }

        CarScript car = other.transform.root.GetComponent<CarScript>();

        // For a player flagged as a newcomer, enemy cars whose score is above 2 cannot collect
        // items.
        if (car != null && _expModule.IsNoob && car.Team != CarScript.PlayerTeam && car.CurrScore > 2) {
            return;
        }

        PhotonView photonView = other.transform.root.GetComponent<PhotonView>();
        // Only the client that owns the touching car reports the pickup, so each collision is sent
        // once.
        if (photonView != null && photonView.isMine) {
            Pickup(photonView);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        // The owner streams only the position. Receivers overwrite their transform directly,
        // without any smoothing.
        if (stream.isWriting) {
            stream.SendNext(this.gameObject.transform.position);
        } else {
            var newPos = (Vector3) stream.ReceiveNext();
            this.gameObject.transform.position = newPos;
        }
    }

    public void Pickup(PhotonView pickuper) {
        // SentPickup blocks repeated RPCs while this client's request is still in flight. It is
        // cleared when the server echoes the RPC back to the sender.
        if (SentPickup) {
            return;
        }
        this.SentPickup = true;
        this.photonView.RPC("PunPickup", PhotonTargets.AllViaServer, pickuper.viewID);
    }


    [PunRPC]
    public void PunPickup(int pickuperPhotonView, PhotonMessageInfo msgInfo) {
        if (msgInfo.sender.IsLocal) {
            this.SentPickup = false;
        }

        // Once the item has been disabled after an earlier pickup, further pickup RPCs are
        // ignored.
        if (!this.gameObject.GetActive()) 
        {
            Debug.Log("Ignored PU RPC, cause item is inactive. " + this.gameObject);
            return;
        }

        
        PhotonServerInterface.SendMessageToServer(
            new DesertWarsClientMessage() {
                OnPickupItem = new PickupItemEvent() {
                    ItemId = this.photonView.viewID,
                    PlayerPhotonViewId = pickuperPhotonView
                }
            }
            );

        if (CarScript.Player != null && CarScript.Player.ViewId == pickuperPhotonView) {
            CarScript.Player.OnPickUp();
            _battleResultsCollector.OnPickup();
        }

        CarScript car = CarScript.GetByViewId(pickuperPhotonView);
        // The light is blue when the collector is on the local player's team and red otherwise.
        if (car.Team == CarScript.PlayerTeam) {
            SetMainLightColor(_blueGrad);
            _lightLowQualityRay.SetColor(Color.blue);
        } else {
            SetMainLightColor(_redGrad);
            _lightLowQualityRay.SetColor(Color.red);
        }

        // The light is set to full brightness so that Update can fade it out from there.
        _light.startColor = new Color(1, 1, 1, 1);
        _lightLowQuality.localScale = new Vector3(1, 1, 1);

        isPickedUp = true;
        PlayPickupSound(this.transform.position);
        _trigger.SetActive(false);
        _model.SetActive(false);
        Forge3D.F3DPoolManager.Pools["GeneratedPool"].Spawn(_pickupEffectPrefab, this.transform.position, Quaternion.identity);
        // The object stays active for 1.5 seconds so the fade and the effect can play; the trigger
        // and model are already hidden.
        StartCoroutine(WaitAndDisable());
    }

    private IEnumerator WaitAndDisable() {
        yield return new WaitForSeconds(1.5f);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The impulse is upward with a random magnitude of 0.9 to 1.1 times _impulse. There is also a
    /// random horizontal part. With _impulse 1000 and a coefficient of 0.33, the side limit is 330
    /// for a kill drop and 660 otherwise. The side magnitude is drawn between half that limit and
    /// the limit.
    /// </summary>
    public void Drop(Vector3 newPosition, bool onKill = false, bool randomizeDirection=true, bool useImpulse=true) {
        if (PhotonNetwork.isMasterClient) {
        
            float heightImpulse = _impulse;
            float sideImpulse = (_impulse * _sideImpulseCoeff);
            if (!onKill) {
                sideImpulse *= 2;
            }

            int angle = Random.Range(0, 360);
            float randomSideImpulse = Random.Range(sideImpulse / 2.0f, sideImpulse);
            float xImpulse = 0f;
            float zImpulse = 0f;

            if (randomizeDirection){
                xImpulse = randomSideImpulse * Mathf.Cos(angle * Mathf.Deg2Rad);
                zImpulse = randomSideImpulse * Mathf.Sin(angle * Mathf.Deg2Rad);
            }

            float randomMultHeight = Random.Range(0.9f, 1.1f);

            var forceDirection = new Vector3(xImpulse, heightImpulse * randomMultHeight, zImpulse);

            // With useImpulse false the item simply appears at the new position without being
            // thrown.
            if (!useImpulse) {
                forceDirection = Vector3.zero;
            }

            PhotonServerInterface.SendMessageToServer(new
                DesertWarsClientMessage() {
                    OnDropItem = new PickupItemEvent() {
                        ItemId = this.photonView.viewID,
                    },
                }
            );
            // Going through the server makes every client, the master included, respawn the item
            // in the same order.
            photonView.RPC("PunRespawn", PhotonTargets.AllViaServer, newPosition, forceDirection);
        }
    }

    [PunRPC]
    internal void PunRespawn(Vector3 pos, Vector3 impulse) {
        // When the game mode forbids drops, the item stays disabled and in the disabled set.
        if (_grabPointsGameMode != null && !_grabPointsGameMode.IsDropItemsAllowed) {
            return;
        }

        PickupItem.DisabledPickupItems.Remove(this);

        if (this.gameObject != null) {
            // Activating the object triggers OnEnable, which resets the visuals and re-adds the
            // item to AllPickupItems before OnDrop runs.
            this.gameObject.SetActive(true);
            OnDrop();
        }

        this.gameObject.transform.position = pos;
        // Velocity is zeroed first so that the impulse alone sets the launch motion.
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.AddForce(impulse, ForceMode.Impulse);
    }

    public void PlayPickupSound(Vector3 pos) {
        MasterAudio.PlaySound3DAtVector3("PickUp", transform.position);
    }
}
