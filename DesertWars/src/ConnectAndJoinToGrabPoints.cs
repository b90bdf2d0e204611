/*
 * Drives matchmaking for the networked match. It connects to Photon once from Update. On reaching
 * the master server it either joins a random room whose properties match this player's version,
 * tier, novice flag and scene, or creates one with those properties and the GrabPointsPlugin
 * server plugin. Novices skip the join attempt and create their own room. The property getters
 * read injected modules, so BuildUp in Start must run before any PUN callback. Lost connections
 * and app pauses show a localized message box whose button reconnects, reloads the tutorial level
 * or returns to the main menu, depending on the tutorial step.
 */
using System.Collections;
using System.Linq;
using UnityDI;
using UnityEngine;
using DesertWars;
using System;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;

public class ConnectAndJoinToGrabPoints : Photon.PunBehaviour
{
    [Dependency]
    private DesertWarsConfig _config;
    [Dependency]
    private ExperienceModule _expModule;
    [Dependency]
    private CarsModule _carsModule;
    [Dependency]
    private LocalizationData _localizationData;
    [Dependency]
    private TutorialModule _tutorialModule;
    [Dependency]
    private PlayerIdentity _playerIdentity;

    /// <summary>
    /// Room capacity, used both as the expected max players filter when joining and as MaxPlayers
    /// of a created room, in each case cast to byte.
    /// </summary>
    int MaxPlayers = 6;

    public bool AutoConnect = true;
    public byte Version = 1;

    /// <summary>
    /// Cleared on the first connect attempt so Update calls ConnectUsingSettings only once, since
    /// PhotonNetwork.connected stays false until the asynchronous connection finishes.
    /// </summary>
    private bool ConnectInUpdate = true;

    public virtual void Start()
    {
        // Fills the [Dependency] fields from the shared container; the getters and callbacks below
        // read them, so this must come before any connection.
        ContainerHolder.Container.BuildUp(this);
        // With lobby auto-join off, PUN stops at the master server and raises OnConnectedToMaster,
        // where matchmaking starts.
        PhotonNetwork.autoJoinLobby = false;

        // Seeds Unity's random generator from the frame count and uses a random int, such as
        // "-1834501277", as this client's Photon user id.
        UnityEngine.Random.seed = Time.frameCount;
        string userIdStr = UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString();
        PhotonNetwork.AuthValues = new AuthenticationValues(userIdStr);
    }

    public virtual void Update()
    {
        // F2 runs the same path as a lost connection with DisconnectByServerLogic as the cause: it
        // shows the dialog and records the statistic.
        if (Input.GetKeyDown(KeyCode.F2))
        {
            OnConnectionFail(DisconnectCause.DisconnectByServerLogic);
        }

        if (this.ConnectInUpdate && this.AutoConnect && !PhotonNetwork.connected)
        {
            Debug.Log("Update() was called by Unity. Scene is loaded. Let's connect to the Photon Master Server. Calling: PhotonNetwork.ConnectUsingSettings();");

            this.ConnectInUpdate = false;
            // The game version string joins Version and the active scene build index, so Version 1
            // in scene 3 gives "1.3"; PUN only puts players with equal version strings together.
            PhotonNetwork.ConnectUsingSettings(Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
        }

    }

    /// <summary>
    /// Filter for JoinRandomRoom: only rooms whose lobby-listed properties equal these values
    /// qualify. IsTutorial and Guid are not included, so they never restrict the match.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable ExpectedCustomRoomProperties
    {
        get
        {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("version", _config.PhotonServerVersion);
            hash.Add("Tier", _tier);
            // Noob is 1 only for a novice with the tutorial enabled. Rooms that novices create
            // then carry 1, which other players' filter value of 0 does not match.
            hash.Add("Noob", _isNoob && !_config.DisableTutorial ? 1 : 0);
            hash.Add("Level", SceneManagerExtensions.CurrentSceneName);
            return hash;
        }
    }

    /// <summary>
    /// Properties of a newly created room; each read builds a fresh table with a new Guid.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable NewRoomProperties
    {
        get
        {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("version", _config.PhotonServerVersion);
            hash.Add("Tier", _tier);
            hash.Add("Noob", _isNoob && !_config.DisableTutorial ? 1 : 0);
            // IsTutorial is 1 only before the first win and only with the tutorial enabled;
            // without the experience module _matchesWon reads 2, which gives 0.
            hash.Add("IsTutorial", _matchesWon == 0 && !_config.DisableTutorial ? 1 : 0);
            hash.Add("Guid", Guid.NewGuid().ToString());
            hash.Add("Level", SceneManagerExtensions.CurrentSceneName);
            return hash;
        }
    }

    // below, we implement some callbacks of PUN
    // you can find PUN's callbacks in the class PunBehaviour or in enum PhotonNetworkingMessage
    public override void OnConnectedToMaster()
    {
        // the following method checks if there are rooms to join. this is async and the result will be delivered in OnJoinedRoom or OnPhotonRandomJoinFailed()
        Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
        // Falls back to a fixed debug name when no PlayerIdentity was injected.
        PhotonNetwork.player.NickName = _playerIdentity == null ? "DebugPlayerName" : _playerIdentity.PlayerName;
        if (_isNoob)
        {
            // Novices skip the random join and go straight to creating a room, as if the join had
            // failed.
            OnPhotonRandomJoinFailed();
        }
        else
        {
            PhotonNetwork.JoinRandomRoom(ExpectedCustomRoomProperties, (byte)MaxPlayers);
        }
    }

    private bool _isNoob
    {
        // A missing experience module counts as novice.
        get { return _expModule == null || _expModule.IsNoob; }
    }

    private int _tier
    {
        get
        {
            if (_expModule == null)
            {
                return 0;
            }

            Debug.Log("MATCHMAKING TIER: " + _expModule.Tier);

            return _expModule.Tier;
        }
    }

    private int _matchesWon
    {
        get
        {
            return _expModule == null ? 2 : _expModule.MatchesWon;
        }
    }

    /// <summary>
    /// Called by PUN when no matching room exists, or directly from OnConnectedToMaster for
    /// novices.
    /// </summary>
    public virtual void OnPhotonRandomJoinFailed()
    {
        Debug.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one. Calling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");

        // Every NewRoomProperties key is listed for the lobby so later JoinRandomRoom filters can
        // see it. Keys and values come from two separate reads that share the same key set, so the
        // lists agree, and the stored Guid is the one from the second read.
        RoomOptions options = new RoomOptions()
                              {
                                  MaxPlayers = (byte)MaxPlayers,
                                  Plugins = new string[] { "GrabPointsPlugin" },
                                  CustomRoomPropertiesForLobby = NewRoomProperties.Keys.Select(c => c.ToString()).ToArray(),
                                  CustomRoomProperties = NewRoomProperties
                              };
        // A null name lets the server assign a unique room name.
        PhotonNetwork.CreateRoom(null, options, null);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("Failed To Connect Cause: " + cause);
        var md = new GenericMessageBoxDef
                 {
                     Icon = "message_box_important",
                     Caption = _localizationData.Get("ConnectionLost"),
                     Description = string.Format(_localizationData.Get("CheckConnection"), cause),
                     ButtonALabel = _localizationData.Get("ReturnToMenu"),
                     ButtonAAction = () =>
                                     {
                                         // Reconnects only during the PowerSlideAndBoost tutorial
                                         // step with the tutorial enabled; otherwise the button
                                         // returns to the main menu.
                                         if (!_config.DisableTutorial && _tutorialModule.CurrentStep == TutorialStep.PowerSlideAndBoost)
                                         {
                                             PhotonNetwork.Reconnect();
                                         }
                                         else
                                         {
                                             var menu = ContainerHolder.Container.Resolve<MenuInitializer>();
                                             menu.GotoMainMenu();
                                         }
                                     }
                 };
        GenericMessageBoxScreen.Show(md);
        GameStatistics.OnUnableToConnect(cause.ToString());
    }

    /// <summary>
    /// Exit path shared by the pause and connection-lost dialogs. During the PowerSlideAndBoost
    /// tutorial step it reloads the Desert_Cosmodrome level; otherwise it opens the main menu.
    /// </summary>
    public void ProcessDisconnect()
    {
        if (!_config.DisableTutorial && _tutorialModule.CurrentStep == TutorialStep.PowerSlideAndBoost)
        {
            var levelInit = ContainerHolder.Container.Resolve<LevelInitializer>();
            levelInit.ReloadLevel("Desert_Cosmodrome");
        }
        else
        {
            var menu = ContainerHolder.Container.Resolve<MenuInitializer>();
            menu.GotoMainMenu();
        }
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage");
    }

    /// <summary>
    /// Pausing the app drops the Photon connection at once and shows a dialog with an empty cause.
    /// Resuming does nothing here, so the player leaves through ProcessDisconnect.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PhotonNetwork.Disconnect();
            var md = new GenericMessageBoxDef
                     {
                         Icon = "message_box_important",
                         Caption = _localizationData.Get("ConnectionLost"),
                         Description = string.Format(_localizationData.Get("CheckConnection"), ""),
                         ButtonALabel = _localizationData.Get("common_ok"),
                         ButtonAAction = () =>
                                         {
                                             ProcessDisconnect();
                                         }
                     };
            GenericMessageBoxScreen.Show(md);
        }
    }

    public override void OnConnectionFail(DisconnectCause cause)
    {
        // Runs the base PUN handling before showing the dialog and recording the disconnect cause.
        base.OnConnectionFail(cause);
        var md = new GenericMessageBoxDef
                 {
                     Icon = "message_box_important",
                     Caption = _localizationData.Get("ConnectionLost"),
                     Description = string.Format(_localizationData.Get("CheckConnection"), cause),
                     ButtonALabel = _localizationData.Get("ReturnToMenu"),
                     ButtonAAction = () =>
                                     {
                                         ProcessDisconnect();
                                     }
                 };
        GenericMessageBoxScreen.Show(md);
        GameStatistics.OnDisconnect(cause.ToString());
    }
}
