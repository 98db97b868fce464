/*
 * Keeps one object alive across scene loads that runs Photon matchmaking, the two-player
 * handshake, the spectator replay transfer and game start and reset. Start or a return to the main
 * menu runs the Connect coroutine. OnJoinedLobby prepares the room options. JoinRandomRoom falls
 * back to creating a room, and the room callbacks decide roomOwner and whose turn starts. The
 * peers then trade stats and acceptance through RPCs on one fixed PhotonView. Several methods
 * replace the shared static ServerController.serverController, which GetTurn reads every frame to
 * set playerTurn. Leaving a room reloads the main menu, and that reload clears all state through
 * ResetAll and reconnects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Matchmaking and handshake state sits in public fields. The [PunRPC] methods below run when the
/// peer calls them through the PhotonView that Awake adds with view ID 1.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
    public const string GAME = "Game";
    /// <summary>
    /// Build index of the main menu scene. OnLeftRoom loads it, and OnLevelWasLoaded compares
    /// against it to trigger a reset and reconnect.
    /// </summary>
    public const int MAIN_MENU = 1;
    public const string AI_PLAYER = "AI Player";
    public const int DEFAULT_PRIZE = 20;
    public GameObject gamePrefab;
    /// <summary>
    /// Instance of gamePrefab made by Game. Game and ResetAll destroy it before replacing or
    /// clearing it.
    /// </summary>
    public GameObject game;
    /// <summary>
    /// Component added to this GameObject by Game. Game, ResetAll and Disconnect destroy it.
    /// </summary>
    public FOGGameManager gameManager;
    public uint round;
    [System.NonSerialized]
    public bool playWithAI;
    [System.NonSerialized]
    public bool IsFirstTimeStarted;
    [System.NonSerialized]
    public bool isPaused;
    /// <summary>
    /// Set in Awake only when CheckLayers passes. Otherwise it keeps its serialized value.
    /// </summary>
    public bool isTouchScreen; 
    /// <summary>
    /// The opponent's Photon player. Its ID is copied into
    /// ServerController.serverController.otherNetworkPlayer.
    /// </summary>
    PhotonPlayer otherPlayer;
    bool connectFailed;

    /// <summary>
    /// Backing field for instance. Awake sets it, or the property fills it lazily.
    /// </summary>
    static MultiplayerManager _instance;
    TypedLobby typedLobby;
    /// <summary>
    /// Built in OnJoinedLobby and used by the CreateRoom fallback, so it stays null until a lobby
    /// has been joined.
    /// </summary>
    RoomOptions options;

    public bool inLobby;
    public bool inRoom;

    public bool isRed;
    public bool inGame;

    public bool opponentPlayerDataReceived;
    /// <summary>
    /// True on the peer that created the room or is master client. It decides who takes the first
    /// turn in the room callbacks.
    /// </summary>
    public bool roomOwner;
    public bool clientAccepted;
    public bool opponentAccepted;
    /// <summary>
    /// The local half of the accept handshake. The peer's half arrives as opponentAccepted through
    /// SpectatorAccepted.
    /// </summary>
    public bool acceptPressed;
    public bool serverLevelLoaded;

    public bool spectatorBattleDataReceived;
    public string longOpponentStats;
    public string shortOpponentStats;
    /// <summary>
    /// Win gap divided by 50 for human opponents, or LEVEL minus one for the AI. See
    /// calculateOpponentInfo.
    /// </summary>
    public int opponentDifficulty;
    /// <summary>
    /// Keys PLAYER_NAME, LEVEL and, for human peers only, GAMES, LOSSES, WINS and STREAK, as sent
    /// by SendPlayerStats.
    /// </summary>
    public Hashtable opponentData;

    public string gameVersion = string.Empty;

    /// <summary>
    /// Default payload for UpdateRoom. OnCreatedRoom replaces it with the ready flags and table
    /// colour.
    /// </summary>
    public Hashtable roomProperties = new Hashtable();

    /// <summary>
    /// Set by the OppenentTurnCompleted RPC. TurnCompleted targets All, so the sender's own flag is
    /// set too.
    /// </summary>
    public bool turnComplete;
    public float turnTime = 30;

    public bool useNetwork = true;

    /// <summary>
    /// Recomputed every frame by GetTurn from isRed and the controller's queue flag.
    /// </summary>
    public PlayerTurn playerTurn;
    public bool clientPenguinsPlaced;
    public bool serverPenguinsPlaced;


    /// <summary>
    /// Number of transform timeline entries the sender announced. It is the completion count in the
    /// receive handlers and the array size in OrganiseBattleData.
    /// </summary>
    public int header;
    
    public bool spectatorDataReady;
    [System.NonSerialized]
    public EntranceFee fee;
    /// <summary>
    /// Frame rate from the last frame only, written in Update and read in FixedUpdate to choose the
    /// physics step.
    /// </summary>
    float fps = 25;
    float fixedDeltaTime = 0.01f;
    /// <summary>
    /// Last step written to Time.fixedDeltaTime, so FixedUpdate writes only when the choice
    /// changes.
    /// </summary>
    float oldFixedDeltaTime = 0.01f;
    public int defeatPrize = DEFAULT_PRIZE;
    /// <summary>
    /// Upper bound for the random table colour picked in OnCreatedRoom.
    /// </summary>
    public uint tableSkins = 3;

    [System.NonSerialized]
    public int AISkill = 1;
    [System.NonSerialized]
    public bool canRotateCue = true;
    [System.NonSerialized]
    public bool canControlCue = true;

    /// <summary>
    /// Penguin positions received from the peer through SpectatorPenguinsPlaced.
    /// </summary>
    public Hashtable SpectatorPenguinPosData = new Hashtable();
    /// <summary>
    /// The tmp collections hold local timeline data waiting to be sent. spectatorTimelineData and
    /// spectatorTimelineEventData hold what was received from the peer.
    /// </summary>
    public List<Hashtable> tmpSpectatorTimelineData = new List<Hashtable>();
    public Hashtable tmpSpectatorTimelineEventData = new Hashtable();
    public List<Hashtable> spectatorTimelineData = new List<Hashtable>();
    public Hashtable spectatorTimelineEventData = new Hashtable();

    public delegate object DeserializeMethod(byte[] serializedCustomObject);
    public delegate byte[] SerializeMethod(object customObject);

    public RectTransform UICue;

    /// <summary>
    /// Set true by LeaveAndJoinRandom and set to a given value by ToLobbyOnConnect.
    /// </summary>
    public bool AutoLobby;

    /// <summary>
    /// Lazy accessor for callers that run before Awake has set _instance. It also makes a found
    /// instance persist across scene loads.
    /// </summary>
    public static  MultiplayerManager instance
    {
        get
        {
            if (_instance == null)
            {
                // If no MultiplayerManager exists in the scene, this stays null and the property
                // returns null.
                _instance = FindObjectOfType<MultiplayerManager>();
                if (_instance)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Enforces a single instance. The first one registers itself and configures networking and
    /// physics, and later duplicates destroy themselves.
    /// </summary>
    void Awake()
    {

        if (_instance == null)
        {
            _instance = this;
            // Called on the component, Unity keeps its whole GameObject across scene loads.
            DontDestroyOnLoad(this);

        }
        else if (this != _instance)
        {
            Destroy(gameObject);
            // Returning here stops a duplicate from adding a second PhotonView with the same view
            // ID 1.
            return;
        }
        // Resets the stored best-region preference to none before any connection is made.
        PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;
        PhotonView photonView = gameObject.AddComponent<PhotonView>();
        // A fixed view ID is needed so both peers address RPCs to the same view. Every RPC in this
        // class goes through it.
        photonView.viewID = 1;
        photonView.synchronization = ViewSynchronization.Unreliable;

        // Make sure the layers are set as required
        bool layersDone = CheckLayers();
        // Physics is configured even when layers are missing. Only touch detection depends on the
        // layer check.
        SetPhysics();

        isPaused = false;

        if (PlayerPrefs.GetInt("IsFirstTimeStarted") != 1) // Not yet started before (or the key doesn't exist, meaning this is the first start)
        {
            PlayerPrefs.SetInt("IsFirstTimeStarted", 1);
            IsFirstTimeStarted = true;
        }
        else
        {
            IsFirstTimeStarted = false;
        }

        if (layersDone)
        {
            // Any platform other than the desktop and web players listed counts as touch. For
            // example, Android gives true and WindowsPlayer gives false.
            isTouchScreen = (Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WebGLPlayer && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.LinuxPlayer);
            if (isTouchScreen)
            {
                // Stops touch devices from dimming or sleeping during play.
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
        }
        else
        {
            Debug.LogError("Please add the layers \n Ball, Canvas, Wall, MainBall, Graund, GUI \nas shown in the image ");
        }


        // Started by name, so it can also be stopped by name with StopCoroutine.
        StartCoroutine("WelcomeToGame");
    }

    /// <summary>
    /// Waits one second so the menu scene is present, then plays the win sound once.
    /// </summary>
    IEnumerator WelcomeToGame()
    {
        yield return new WaitForSeconds(1f);

        FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Win);
        yield return null;
    }

    /// <summary>
    /// Points the static ServerController fields at this object's components. Coins are copied only
    /// when positive, so a zero value does not overwrite the controller's own count.
    /// </summary>
    void OnEnable()
    {
        ServerController.serverController = gameObject.GetComponent<ServerController>();
        ServerController.logicAI = gameObject.GetComponent<LogicAI>();
        ServerController.serverController.myName = PlayerStats.playerName;
        int c = PlayerStats.coins;
        if (c > 0) ServerController.serverController.coins = c;
        PhotonNetwork.playerName = PlayerStats.playerName;
    }

    /// <summary>
    /// Connects only when networking is on and the device is online. The coroutine starts only for
    /// a fresh peer, and later reconnects come from OnLevelWasLoaded.
    /// </summary>
    void Start()
    {
        Debug.Log(Application.internetReachability);
        if (!useNetwork || Application.internetReachability == NetworkReachability.NotReachable) return;
        // Other clients follow scene loads made by the master client.
        PhotonNetwork.automaticallySyncScene = true;
        if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
        {
            StartCoroutine("Connect");
        }
    }

    /// <summary>
    /// Sets the local accept flag and, against a human, sets opponentAccepted on the peer. Against
    /// the AI, AIOpponent has already set opponentAccepted.
    /// </summary>
    public void AcceptChallenge()
    {
        acceptPressed = true;
        if (!playWithAI) { GetComponent<PhotonView>().RPC("SpectatorAccepted", PhotonTargets.Others);}
    }

    /// <summary>
    /// Runs when the peer calls SendPlayerStats, or directly from AIOpponent with made-up data.
    /// opponentData must be stored before calculateOpponentInfo reads it.
    /// </summary>
    [PunRPC]
    void PlayerStatsReceived(Hashtable SpectatorData)
    {
        Debug.Log("Received opponent stats");
        opponentData = SpectatorData;
        calculateOpponentInfo();
        opponentPlayerDataReceived = true;

        MainMenuInterfaceManager interfaceManager = FindObjectOfType<MainMenuInterfaceManager>();
        // The match sound and clock stop happen only while the menu waits in the lobby.
        if (interfaceManager.menuMode == MenuMode.WaitingLobby)
        {
            interfaceManager.PlaySound(MainMenuInterfaceManager.SFX.Match);
            interfaceManager.StopSound(MainMenuInterfaceManager.SFX.Clock);
        }

    }

    [PunRPC]
    void SpectatorAccepted()
    {
        opponentAccepted = true;
    }

    /// <summary>
    /// Tells the peer this side has loaded the level. The peer then sets serverLevelLoaded.
    /// </summary>
    public void PlayerLevelLoaded()
    {
        GetComponent<PhotonView>().RPC("SpectatorLevelLoaded", PhotonTargets.Others);
    }

    [PunRPC]
    void SpectatorLevelLoaded()
    {
        Debug.Log("Spectator Level Loaded");
        serverLevelLoaded = true;
    }

    /// <summary>
    /// These keys and integer values must match the casts in calculateOpponentInfo, which unboxes
    /// WINS and LEVEL as int.
    /// </summary>
    public void SendPlayerStats()
    {
        Hashtable PlayerData = new Hashtable();
        PlayerData.Add("PLAYER_NAME", PlayerStats.playerName);
        PlayerData.Add("GAMES", PlayerStats.numberOfGames);
        PlayerData.Add("LOSSES", PlayerStats.numberOfLosses);
        PlayerData.Add("WINS", PlayerStats.numberOfWins);
        PlayerData.Add("STREAK", PlayerStats.currentStreak);
        PlayerData.Add("LEVEL", PlayerStats.level);

        GetComponent<PhotonView>().RPC("PlayerStatsReceived", PhotonTargets.Others, PlayerData);
    }


    /// <summary>
    /// Leaving triggers OnLeftRoom, which loads the main menu. OnLevelWasLoaded then resets
    /// everything and reconnects.
    /// </summary>
    public void LeaveAndJoinRandom()
    {
        PhotonNetwork.LeaveRoom();
        opponentPlayerDataReceived = false;
        roomOwner = false;
        opponentAccepted = false;
        AutoLobby = true;
    }

    /// <summary>
    /// A failed join lands in OnPhotonRandomJoinFailed, which creates a room instead.
    /// </summary>
    public void JoinRandomRoom()
    {
        if (playWithAI || !useNetwork || Application.internetReachability == NetworkReachability.NotReachable) return;
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("Joining Random Room Failed: " + codeAndMsg[1]);
        // An empty name lets the server pick one. The options come from OnJoinedLobby: two
        // players, visible and open.
        PhotonNetwork.CreateRoom(string.Empty,options,TypedLobby.Default);

    }


    /// <summary>
    /// Sets roomOwner, which OnJoinedRoom tests to tell the creator from a joiner.
    /// </summary>
    void OnCreatedRoom()
    {
        Debug.Log("I am the room creator of Room: " + PhotonNetwork.room.name);
        inRoom = true;
        roomOwner = true;
        
        roomProperties = new Hashtable();
        roomProperties["Player 1 Ready"] = false;
        roomProperties["Player 2 Ready"] = false;
        // Random table colour chosen by the creator and shared through room properties. The cast
        // truncates toward zero.
        roomProperties["Table Colour"] = (int)Random.Range(0, tableSkins);
        PhotonNetwork.room.SetCustomProperties(roomProperties);

    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Creating room failed\n" + codeAndMsg[1]);
    }

    /// <summary>
    /// A joiner sends its stats, treats the master client as its opponent and waits for its turn.
    /// The creator keeps the first turn.
    /// </summary>
    void OnJoinedRoom()
    {
          Debug.Log("Joined Room");
        inRoom = true;
        Debug.Log("Master Client?: " + PhotonNetwork.isMasterClient);
        if (!roomOwner)
        {
            roomOwner = false;
            Debug.Log("I AM NOT THE ROOM CREATOR");
            SendPlayerStats();
        }
        // Cleared so the creator has no opponent ID until OnPhotonPlayerConnected supplies one.
        ServerController.serverController.otherNetworkPlayer = 0;
        if (!roomOwner)
        {
            otherPlayer = PhotonNetwork.masterClient;
            ServerController.serverController.otherNetworkPlayer = otherPlayer.ID;
            ServerController.serverController._isMyQueue = false;
        }

        else
        {
            ServerController.serverController._isMyQueue = true;
        }

        ServerController.serverController.myName = PlayerStats.playerName;
        int c = PlayerStats.coins;
        if (c > 0) ServerController.serverController.coins = c;

    }

    /// <summary>
    /// Runs on peers already in the room when another joins. Ownership is re-read from
    /// master-client status, and the accept flags reset for a new handshake.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        roomOwner = PhotonNetwork.isMasterClient;
        Debug.Log("This room is " + ((roomOwner) ? "" : "NOT ") + "mine");


        acceptPressed = false;
        opponentAccepted = false;

        if (!roomOwner)
        {
            otherPlayer = PhotonNetwork.masterClient;
            ServerController.serverController.otherNetworkPlayer = otherPlayer.ID;
            ServerController.serverController._isMyQueue = false;
        }

        else
        {
            ServerController.serverController._isMyQueue = true;
        }
       
        // Replies with stats so both sides hold each other's data, since the joiner sent its own
        // from OnJoinedRoom.
        SendPlayerStats();
        Debug.Log("OnPhotonPlayerConnected " + newPlayer.ID);

        // Overwrites any opponent set in the branch above with the player who just joined.
        otherPlayer = newPlayer;
        ServerController.serverController.otherNetworkPlayer = otherPlayer.ID;
        ServerController.serverController.myName = PlayerStats.playerName;

     
    }

    /// <summary>
    /// Clears the accept handshake and removes the leaver's buffered RPCs and networked objects, so
    /// they are not replayed to the next joiner.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("MultiplayerManager OnPhoton<" + otherPlayer.name + ">Disconnected");
        acceptPressed = false;
        opponentAccepted = false;
        PhotonNetwork.RemoveRPCs(otherPlayer);
        PhotonNetwork.DestroyPlayerObjects(otherPlayer);
    }

    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Joining room failed:\n" + codeAndMsg[1]);
    }

    void OnJoinedLobby()
    {
       
       Debug.Log("Lobby Joined");
        // Keeps a null controller while a practice-mode game screen exists. Otherwise the
        // controller is restored from this object.
        if (!FindObjectOfType<InGameScreen>() || !FindObjectOfType<InGameScreen>().practiceMode)
            ServerController.serverController = gameObject.GetComponent<ServerController>();
        Debug.Log("View ID: " + GetComponent<PhotonView>().viewID);
        foreach (RoomInfo r in PhotonNetwork.GetRoomList())
        {
            Debug.Log("Room name: " + r.ToString());
        }
        // Two-player, visible and open options used by the CreateRoom fallback.
        options = new RoomOptions() { isVisible = true, maxPlayers = 2, isOpen = true };
        inLobby = true;
    }

    /// <summary>
    /// Builds the opponent's display strings and difficulty, then copies prize, name and level into
    /// the shared ServerController.
    /// </summary>
    void calculateOpponentInfo()
    {
        if (!playWithAI)
        {
            // Absolute win gap in whole steps of 50. For example, 120 local wins against 20 gives
            // 100 / 50 = 2, and 20 against 60 gives 40 / 50 = 0.
            if (PlayerStats.numberOfWins > (int)opponentData["WINS"])
                opponentDifficulty = (PlayerStats.numberOfWins - (int)opponentData["WINS"]) / 50;
            else opponentDifficulty = ((int)opponentData["WINS"] - PlayerStats.numberOfWins) / 50;

            shortOpponentStats = "Level: " + opponentData["LEVEL"] + "\nPrize: " + defeatPrize;

            longOpponentStats = "Level: " + opponentData["LEVEL"] + "\nPrize: " + defeatPrize + "\nNo. played: " + opponentData["GAMES"] + "\nNo. wins: " + opponentData["WINS"] + "\nNo. losses: " + opponentData["LOSSES"] + "\nCur. streak: " + opponentData["STREAK"];
            ServerController.serverController.coins = PlayerStats.coins;
        }
        else
        {
            // AI data has only LEVEL and PLAYER_NAME, so this branch reads nothing else. LEVEL 3
            // gives difficulty 2.
            int.TryParse(opponentData["LEVEL"].ToString(), out opponentDifficulty);
            opponentDifficulty--;

            shortOpponentStats = "Difficulty: " + opponentDifficulty + "\nPrize: " + defeatPrize;

            longOpponentStats = shortOpponentStats;
        }
        ServerController.serverController.prize = defeatPrize;
        ServerController.serverController.otherName = opponentData["PLAYER_NAME"].ToString();
        // The cast needs LEVEL to be a boxed int, as both SendPlayerStats and AIOpponent provide.
        ServerController.serverController.othersLevel = (int)opponentData["LEVEL"];
    }

    /// <summary>
    /// Sends one timeline hashtable, which the peer appends in ReceiveBattleData.
    /// </summary>
    public void SendBattleData(Hashtable playerData)
    {
        GetComponent<PhotonView>().RPC("ReceiveBattleData", PhotonTargets.Others, playerData);
        Debug.Log("Header Sent");
    }

    /// <summary>
    /// First step of the spectator transfer. Data is kept locally and only the entry count is sent.
    /// The peer then answers with RequestForBattleData, which streams the entries and the event
    /// table.
    /// </summary>
    public void InitialiseBattleDataTransfer(List<Hashtable> TransformTimeline, Hashtable EventTimeline, int tmpHeader)
    {

        tmpSpectatorTimelineData = TransformTimeline;
        Debug.Log("<CLIENT> Event timeline length from just passed on: " + EventTimeline.Count);
        tmpSpectatorTimelineEventData = EventTimeline;
        GetComponent<PhotonView>().RPC("ReceivedHeader", PhotonTargets.Others, tmpHeader);
    }

    public void TurnCompleted()
    {
        Debug.Log("Turncomplete called");
        // Targets All, so both peers, including the caller, mark the turn complete.
        GetComponent<PhotonView>().RPC("OppenentTurnCompleted", PhotonTargets.All);
    }

    [PunRPC]
    public void OppenentTurnCompleted()
    {
        Debug.Log("OpponentTurnCompleted");
        turnComplete = true;
    }

    /// <summary>
    /// Clears old received data before asking for the new data, so entries are counted from zero
    /// against the new header.
    /// </summary>
    [PunRPC]
    public void ReceivedHeader(int tmpHeader)
    {
        Debug.Log("Header Received.  Header Length: " + tmpHeader);
        header = tmpHeader;
        spectatorTimelineData.Clear();
        spectatorTimelineEventData.Clear();
        GetComponent<PhotonView>().RPC("RequestForBattleData", PhotonTargets.Others);

    }

    [PunRPC]
    public void RequestForBattleData()
    {
        Debug.Log("CLIENT: Battle data requested by Spectator");
        foreach (Hashtable h in tmpSpectatorTimelineData)
        {
            GetComponent<PhotonView>().RPC("ReceiveBattleData", PhotonTargets.Others, h);
        }
        Debug.Log("<CLIENT> Temp Event data length: " + tmpSpectatorTimelineEventData.Count);
        GetComponent<PhotonView>().RPC("ReceiveEventData", PhotonTargets.Others, tmpSpectatorTimelineEventData);
    }

    [PunRPC]
    public void ReceiveBattleData(Hashtable tempTimeline)
    {
        Debug.Log("Receiving Battle Data");
        spectatorTimelineData.Add(tempTimeline);
        Debug.Log("TimelineData count: " + spectatorTimelineData.Count);
        // Both handlers test for completion, so whichever arrival completes the set triggers
        // OrganiseBattleData.
        if (spectatorTimelineData.Count == header && spectatorTimelineEventData.Count > 0) { OrganiseBattleData(); }
    }

    [PunRPC]
    public void ReceiveEventData(Hashtable tempEventTimeline)
    {
        Debug.Log("Received Event Data");
        // Replaces any earlier event table rather than merging with it.
        spectatorTimelineEventData = tempEventTimeline;
        Debug.Log("Event Timeline Data: " + spectatorTimelineEventData);
        Debug.Log("EventData count: " + spectatorTimelineEventData.Count);
        if (spectatorTimelineData.Count == header && spectatorTimelineEventData.Count > 0) { OrganiseBattleData(); }

    }


    /// <summary>
    /// Reorders received entries by their ObjectIndex. For example, with header 3 and entries
    /// arriving with indexes 2, 0 and 1, they land in slots 0, 1 and 2. An index with no entry
    /// leaves a null slot, duplicates keep the last one in list order, and out-of-range indexes are
    /// dropped.
    /// </summary>
    public void OrganiseBattleData()
    {
        Debug.Log("Beginning to organise battle data");
        Hashtable[] tempTimelineArray = new Hashtable[header];
        for (int i = 0; i < tempTimelineArray.Length; i++)
        {
            foreach (Hashtable h in spectatorTimelineData)
            {
                if (i == (int)h["ObjectIndex"])
                {
                    tempTimelineArray[i] = h;
                }
            }
        }

        spectatorTimelineData.Clear();

        for (int i = 0; i < tempTimelineArray.Length; i++)
        {
            spectatorTimelineData.Add(tempTimelineArray[i]);
        }
        spectatorDataReady = true;
    }

    /// <summary>
    /// Marks local placement done and sends the positions to the peer, which stores them in
    /// SpectatorPenguinPosData.
    /// </summary>
    public void LocalPenguinsPlaced(Hashtable pengData)
    {
        clientPenguinsPlaced = true;
        GetComponent<PhotonView>().RPC("SpectatorPenguinsPlaced", PhotonTargets.Others, pengData);

    }

    [PunRPC]
    public void SpectatorPenguinsPlaced(Hashtable pengData)
    {
        SpectatorPenguinPosData = pengData;
        serverPenguinsPlaced = true;
    }

    // INTERFACE

    public void Pause(bool pause)
    {
        // A time scale of 0 freezes time-scaled updates and physics until unpaused.
        isPaused = pause;
        if (isPaused)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    // HANDLERS AND OVERRIDES ------------------------------------------------------

    void FixedUpdate()
    {
        // Below 15 fps the physics step doubles to reduce physics work per frame. For example, a
        // 0.08 s frame gives 12.5 fps, so the step becomes 0.02.
        if (fps < 15)
        {
            fixedDeltaTime = 0.02f;
        }
        else
        {
            fixedDeltaTime = .01f;
        }
        if (oldFixedDeltaTime != fixedDeltaTime)
        {
            oldFixedDeltaTime = fixedDeltaTime;
            Time.fixedDeltaTime = fixedDeltaTime;

        }
    }

    void Update()
    {
        // While paused, deltaTime is 0, so fps becomes infinity and FixedUpdate would select the
        // 0.01 step.
        fps = 1.0f / Time.deltaTime ;
        Keyboard();
        GetTurn();
    }

    bool CheckLayers()
    {
        // NameToLayer returns -1 for a missing name. Requiring more than 0 also rejects the
        // Default layer.
        return
            LayerMask.NameToLayer("Ball") > 0
            && LayerMask.NameToLayer("Canvas") > 0
            && LayerMask.NameToLayer("Wall") > 0
            && LayerMask.NameToLayer("MainBall") > 0
            && LayerMask.NameToLayer("Graund") > 0
            && LayerMask.NameToLayer("GUI") > 0;
    }

    /// <summary>
    /// Sets global gravity, solver values and a 0.01 s step, then writes the layer collision
    /// matrix.
    /// </summary>
    void SetPhysics()
    {
        Physics.gravity = 9.81f * Vector3.down;
        Physics.bounceThreshold = 1;
        Physics.sleepThreshold = 0.1f;
        Physics.defaultContactOffset = 0.01f;
        Physics.solverIterationCount = 10;
        Time.fixedDeltaTime = 0.01f;

        // Each pair is written twice, once from each side, and the later write wins. The named
        // rows agree: Ball with Graund, MainBall, Wall and Ball; Wall with MainBall and Ball;
        // MainBall with Graund, Wall and Ball; Graund with MainBall and Ball. Canvas and GUI
        // collide with nothing, and named layers ignore every other layer.
        for (int layerNumber = 0; layerNumber < 32; layerNumber++)
        {

            string layerName = LayerMask.LayerToName(layerNumber);

            for (int layerNumberToCheck = 0; layerNumberToCheck < 32; layerNumberToCheck++)
            {
                string layerNameToCheck = LayerMask.LayerToName(layerNumberToCheck);

                if (layerName == "Ball")
                {
                    if (layerNameToCheck == "Graund" || layerNameToCheck == "MainBall" || layerNameToCheck == "Wall" || layerNameToCheck == "Ball")
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, true);
                    }
                }
                else if (layerName == "Canvas")
                {
                    Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, true);
                }
                else if (layerName == "Wall")
                {
                    if (layerNameToCheck == "MainBall" || layerNameToCheck == "Ball")
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, true);
                    }
                }
                else if (layerName == "MainBall")
                {
                    if (layerNameToCheck == "Graund" || layerNameToCheck == "Wall" || layerNameToCheck == "Ball")
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, true);
                    }
                }
                if (layerName == "Graund")
                {
                    if (layerNameToCheck == "MainBall" || layerNameToCheck == "Ball")
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, false);
                    }
                    else
                    {
                        Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, true);
                    }
                }
                else if (layerName == "GUI")
                {
                    Physics.IgnoreLayerCollision(layerNumber, layerNumberToCheck, true);
                }
            }
        }
    }

    /// <summary>
    /// Leaving the room triggers OnLeftRoom and a return to the main menu. Only the manager
    /// component is destroyed here.
    /// </summary>
    public static void Disconnect()
    {
        PhotonNetwork.LeaveRoom();
        if (instance.gameManager) Destroy(instance.gameManager);
    }

    /// <summary>
    /// Sends a message to just the network player, please only use when you are NOT in a practice game against the tablet.
    /// </summary>
    /// <param name="message">Target.</param>
    /// <param name="player">Player.</param>
    /// <param name="args">Arguments.</param>
    public void SendRPCToNetworkPlayer(string message, int player, params object[] args)
    {
        if (playWithAI) return;
        if (!gameObject.GetComponent<PhotonView>() || !PhotonNetwork.connected) return;

        gameObject.GetComponent<PhotonView>().RPC(message, PhotonTargets.OthersBuffered, args);
    }

    public void OnFailedToConnectToPhoton(object parameters)
    {
        connectFailed = true;
        Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
    }

    /// <summary>
    /// Restores the turn to this side, clears ownership and the handshake, and loads the main menu,
    /// whose load runs ResetAll and a reconnect.
    /// </summary>
    void OnLeftRoom()
    {
        roomOwner = false;
        inRoom = false;
        ServerController.serverController.isMyQueue = true;
        acceptPressed = false;
        opponentAccepted = false;
        Application.LoadLevel(MAIN_MENU);
    }

    void OnLevelWasLoaded(int level)
    {
        Debug.Log("Level " + Application.loadedLevelName + " was loaded. My state is " + PhotonNetwork.connectionStateDetailed);
        if (Application.loadedLevel == MAIN_MENU)
        {
            ResetAll();
            if (useNetwork && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // Disconnecting first lets Connect's wait loop see the Disconnected state and
                // proceed.
                PhotonNetwork.Disconnect();
                StartCoroutine("Connect");
            }
        }
    }

    public static void gameInfo()
    {
        Debug.Log(ServerController.serverController.myName + " VS " + ServerController.serverController.otherName + "\nisMyQueue: " + ServerController.serverController.isMyQueue + " " + ServerController.serverController.coins + " VS " + ServerController.serverController.otherCoins + ", prize: " + ServerController.serverController.prize);
        if (PhotonNetwork.inRoom) Debug.Log(PhotonNetwork.room.playerCount + " of " + PhotonNetwork.room.maxPlayers);
    }

    /// <summary>
    /// Escape toggles the in-game exit prompt. In menus it quits only from the quit prompt and
    /// otherwise returns to the main menu. P toggles pause.
    /// </summary>
    public void Keyboard()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (inGame)
            {
                InGameScreen interfaceManager = FindObjectOfType<InGameScreen>();
                if (interfaceManager.mode == InGameScreen.InGameMenuMode.Game)
                {
                    interfaceManager.OnAskForMainMenu();
                }
                else if (interfaceManager.mode == InGameScreen.InGameMenuMode.ExitPromptOn)
                {
                    interfaceManager.OnBackToGame();
                }
            }
            else
            {
                MainMenuInterfaceManager interfaceManager = FindObjectOfType<MainMenuInterfaceManager>();
                if (interfaceManager.switchMode == SwitchMode.PromptQuitApplication)
                {
                    Application.Quit();
                }
                else
                {
                    interfaceManager.SwitchToMainMenu();
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (!isPaused)
            {
                Pause(true);
            }
            else if (isPaused)
            {
                Pause(false);
            }
        }
    }



    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {

        }
        else
        {

        }
    }

    public void OnApplicationQuit()
    {
        // Closes the Photon connection when the application quits.
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Starts a local game without a controller. With the static controller null, GetTurn falls
    /// back to isRed and Game skips FindCueController.
    /// </summary>
    public void Practice()
    {
        if (inGame) return; // can only call to reset from menus, this doesn't reset
        // The name is written before the reference is dropped, so the controller object keeps it.
        ServerController.serverController.myName = PlayerStats.playerName;
        ServerController.serverController = null;
        FindObjectOfType<InGameScreen>().practiceMode = true;
        fee = null;
        Game();
    }

    /// <summary>
    /// Fakes a networked opponent by calling the RPC handlers directly, so the same flags are set
    /// as with a human peer.
    /// </summary>
    public void AIOpponent()
    {
        ServerController.serverController = gameObject.GetComponent<ServerController>();
        ServerController.serverController.myName = PlayerStats.playerName;

        ServerController.serverController.isMyQueue = roomOwner;
        playWithAI = true;
        // The integer overload excludes the max, so skill is 1, 2 or 3.
        AISkill = UnityEngine.Random.Range(1, 4);
        Debug.Log("AI Opponent of Skill " + AISkill + " and therefore of Level " + Mathf.Clamp(PlayerStats.level - 2 + AISkill, 1, PlayerStats.level + 1));

        Hashtable PlayerData = new Hashtable();
        PlayerData.Add("PLAYER_NAME", BannedWords.GetPoolName());
        // For example, a player at level 5 with skill 1 meets level 4. At level 1, skill 1 gives
        // 0, clamped to 1. The upper bound is one level above the player.
        PlayerData.Add("LEVEL", Mathf.Clamp(PlayerStats.level - 2 + AISkill, 1, PlayerStats.level + 1));
        PlayerStatsReceived(PlayerData);
        SpectatorAccepted();
        // One slot keeps other players from joining this room.
        if (PhotonNetwork.inRoom) PhotonNetwork.room.maxPlayers = 1;
    }

    /// <summary>
    /// Runs only from the in-game menu mode and when no game is running. Any previous game and
    /// manager are destroyed before new ones are made.
    /// </summary>
    public void Game()
    {
        MainMenuInterfaceManager MM = FindObjectOfType<MainMenuInterfaceManager>();
        MenuMode old = MM.menuMode;
        if (inGame || old != MenuMode.InGameMenu) return;

        if (FOGGame.me) FOGGame.me.ShowHand(null);
        if (game != null) Destroy(game);
        if (gameManager != null) Destroy(gameManager);

        gameManager = gameObject.AddComponent<FOGGameManager>();
        
        MM.StopSound(MainMenuInterfaceManager.SFX.Clock);
        game = Instantiate(gamePrefab);
       
        MM.PlayLoop(MainMenuInterfaceManager.SFX.AmbienceGame);
        inGame = true;

        if (ServerController.serverController) ServerController.serverController.serverMessenger.FindCueController();
        Debug.Log("Game Instantiated");
        StartCoroutine(Global.LoadInterstitial(1));
  
   
        // The fee is committed after the game starts and cleared, so it is charged once.
        if (fee) { fee.CommitCharge(); fee = null; }
    }

    /// <summary>
    /// Returns every flag, buffer and spectator collection to its start value and destroys the
    /// running game, for use when the main menu loads.
    /// </summary>
    public void ResetAll()
    {
        playWithAI = false;
        AISkill = 1;
        canRotateCue = true;
        canControlCue = true;
        IsFirstTimeStarted = false;
        isPaused = false;
        otherPlayer = null;
        connectFailed = false;
        inLobby = false;
        inRoom = false;
        isRed = false;

        opponentPlayerDataReceived = false;
        roomOwner = false;
        clientAccepted = false;
        opponentAccepted = false;
        acceptPressed = false;
        serverLevelLoaded = false;
        spectatorBattleDataReceived = false;
        longOpponentStats = string.Empty;
        shortOpponentStats = string.Empty;
        opponentDifficulty = 0;

        // opponentData stays null until the first stats arrive, so it is guarded here.
        if (opponentData != null) opponentData.Clear();
        turnComplete = false;
        playerTurn = PlayerTurn.Blue;
        clientPenguinsPlaced = false;
        serverPenguinsPlaced = false;
        SpectatorPenguinPosData.Clear();
        tmpSpectatorTimelineData.Clear();
        tmpSpectatorTimelineEventData.Clear();
        header = 0;
        spectatorTimelineData.Clear();
        spectatorTimelineEventData.Clear();
        spectatorDataReady = false;

        inGame = false;

        if (FOGGame.me) FOGGame.me.ShowHand(null);
        if (game) Destroy(game);
        if (gameManager) Destroy(gameManager);
        round = 0;

        // The practice-mode null controller is replaced so networked play can resume.
        ServerController.serverController = gameObject.GetComponent<ServerController>();
        InGameScreen.cueController = null;
    }

    /// <summary>
    /// The controller's queue flag decides whose turn it is. For example, if isRed and it is this
    /// side's turn, the turn is Red; on the opponent's turn it is Blue. Without a controller, the
    /// turn is always this side's own colour.
    /// </summary>
    void GetTurn()
    {
        if (ServerController.serverController != null)
        {
            if (isRed) playerTurn = (ServerController.serverController._isMyQueue) ? PlayerTurn.Red : PlayerTurn.Blue;
            else playerTurn = (ServerController.serverController._isMyQueue) ? PlayerTurn.Blue : PlayerTurn.Red;
        }
        else playerTurn = isRed ? PlayerTurn.Red : PlayerTurn.Blue;
    }
    /// <summary>
    /// Shows the hand marker on the current cue controller's ball.
    /// </summary>
    [PunRPC]
    public void MakeRemoteGlow()
    {
        FOGGame.me.ShowHand(InGameScreen.cueController.ballController.gameObject.transform);
    }

    /// <summary>
    /// With force false, only the master client writes. Any exception is swallowed, so a call made
    /// outside a room has no effect.
    /// </summary>
    public static void UpdateRoom(bool force = true, Hashtable propertiesToSet = null)
    {
        
        if (!force && !PhotonNetwork.isMasterClient) return;
        try
        {
            PhotonNetwork.room.SetCustomProperties(propertiesToSet != null ? propertiesToSet : instance.roomProperties);
        }
        catch { }
    }

    public IEnumerator Connect()
    {
        // Waits until Global.myInstance exists and the peer is fresh or disconnected, since
        // connecting from any other state is not attempted.
        while (!Global.myInstance || (PhotonNetwork.connectionStateDetailed != PeerState.PeerCreated && PhotonNetwork.connectionStateDetailed != PeerState.Disconnected))
        {
            yield return null;
        }
        // The version is fetched once and cached, so later reconnects reuse it.
        if (gameVersion == string.Empty)
        {
            instance.gameVersion = Global.myInstance.getGameVersion();
        }

        PhotonNetwork.ConnectUsingSettings(instance.gameVersion);
    }

    /// <summary>
    /// Sets AutoLobby to the given value.
    /// </summary>
    public void ToLobbyOnConnect(bool yes)
    {
        AutoLobby = yes;
    }
   
}
