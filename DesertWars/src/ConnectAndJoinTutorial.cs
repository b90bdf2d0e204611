/*
 * Connects a single player to Photon for the tutorial. Update starts one connection under the
 * "tutorial" game version, which keeps these clients apart from regular matches.
 * OnConnectedToMaster then tries to join a random one-player room and creates one when none is
 * found. Dependencies are injected in Awake so they are in place before Start and before any PUN
 * callback. A failed first connection offers a reconnect, while a lost connection or an app pause
 * reloads the Desert_Cosmodrome level.
 */
using UnityDI;
using UnityEngine;
using DesertWars;
using DraviBex;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;

public class ConnectAndJoinTutorial : Photon.PunBehaviour
{
    [Dependency]
    private DesertWarsConfig _config;
    [Dependency]
    private CarsModule _carsModule;
    [Dependency]
    private LocalizationData _localizationData;
    [Dependency]
    private PlayerIdentity _playerIdentity;

    /// <summary>
    /// Set true by the first OnJoinedRoom and never reset here, so it marks that this component has
    /// joined a room once.
    /// </summary>
    public bool started = false;

    public bool AutoConnect = true;

    /// <summary>
    /// Cleared on the first attempt so only one ConnectUsingSettings call is made while the
    /// connection is still pending.
    /// </summary>
    private bool ConnectInUpdate = true;

    private void Awake()
    {
        // Injection runs in Awake, before Start and before any PUN callback reads the localization
        // or identity fields.
        ContainerHolder.Container.BuildUp(this);
    }

    public virtual void Start()
    {
        PhotonNetwork.autoJoinLobby = false;

        // The user id is a random int from a generator seeded with the frame count, as in the
        // matchmaking connector.
        Random.seed = Time.frameCount;
        string userIdStr = Random.Range(int.MinValue, int.MaxValue).ToString();
        PhotonNetwork.AuthValues = new AuthenticationValues(userIdStr);
    }

    public virtual void Update()
    {
        if (this.ConnectInUpdate && this.AutoConnect && !PhotonNetwork.connected)
        {
            Debug.Log("Update() was called by Unity. Scene is loaded. Let's connect to the Photon Master Server. Calling: PhotonNetwork.ConnectUsingSettings();");

            this.ConnectInUpdate = false;
            PhotonNetwork.ConnectUsingSettings("tutorial");
        }
    }

    public override void OnConnectedToMaster()
    {
        // the following method checks if there are rooms to join. this is async and the result will be delivered in OnJoinedRoom or OnPhotonRandomJoinFailed()
        Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
        PhotonNetwork.player.NickName = _playerIdentity.PlayerName;
        // No property filter is used; only rooms created with MaxPlayers 1 qualify, and one player
        // fills such a room.
        PhotonNetwork.JoinRandomRoom(null, 1);
    }

    public virtual void OnPhotonRandomJoinFailed()
    {
        Debug.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one. Calling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");


        // A one-player room with a server-assigned name, so the tutorial runs alone.
        RoomOptions options = new RoomOptions { MaxPlayers = 1 };
        PhotonNetwork.CreateRoom(null, options, null);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        var md = new GenericMessageBoxDef
                 {
                     Icon = "message_box_important",
                     Caption = _localizationData.Get("ConnectionLost"),
                     Description = string.Format(_localizationData.Get("CheckConnection"), cause),
                     ButtonALabel = _localizationData.Get("common_ok"),
                     ButtonAAction = () =>
                                     {
                                         // The button retries the connection in place instead of
                                         // changing scene.
                                         PhotonNetwork.Reconnect();
                                     }
                 };
        GenericMessageBoxScreen.Show(md);
        GameStatistics.OnUnableToConnect(cause.ToString());
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Disconnects as soon as the app is paused; the dialog's button restarts the tutorial
            // level.
            PhotonNetwork.Disconnect();
            var md = new GenericMessageBoxDef
                     {
                         Icon = "message_box_important",
                         Caption = _localizationData.Get("ConnectionLost"),
                         Description = string.Format(_localizationData.Get("CheckConnection"), ""),
                         ButtonALabel = _localizationData.Get("common_ok"),
                         ButtonAAction = () =>
                                         {
                                             var levelInit = ContainerHolder.Container.Resolve<LevelInitializer>();
                                             levelInit.ReloadLevel("Desert_Cosmodrome");
                                         }
                     };
            GenericMessageBoxScreen.Show(md);
        }
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage");
        if (!started)
        {
            started = true;
        }
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        // Base handling runs first. The dialog then offers only a reload of the tutorial level,
        // and the cause is sent to statistics.
        base.OnConnectionFail(cause);
        var md = new GenericMessageBoxDef
                 {
                     Icon = "message_box_important",
                     Caption = _localizationData.Get("ConnectionLost"),
                     Description = string.Format(_localizationData.Get("CheckConnection"), cause),
                     ButtonALabel = _localizationData.Get("common_ok"),
                     ButtonAAction = () =>
                                     {
                                         var levelInit = ContainerHolder.Container.Resolve<LevelInitializer>();
                                         levelInit.ReloadLevel("Desert_Cosmodrome");
                                     }
                 };
        GenericMessageBoxScreen.Show(md);
        GameStatistics.OnDisconnect(cause.ToString());
    }
}
