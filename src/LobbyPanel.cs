/*
 * Runs the matchmaking lobby: enabling it joins a random room and starts two clocks, a visible
 * wait and a random delay before an AI opponent is used. Update counts down until opponent data
 * arrives, then fills the versus screen; once InsideRoom sets MenuMode.Lobby, it also eases the
 * boxes in and watches both accept flags. A disconnect starts a grace period, after which the
 * lobby resets to waiting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LobbyPanel : MonoBehaviour {

    //The time allowed for the player waiting for another player
    public float WAIT_FOR_PLAYER_TIMEOUT = 61;
    //The time allowed to disconnect when on is not there
    public const float PLAYER_LEFT_TIMEOUT = 3;
    /// <summary>
    /// Bounds in seconds for the random delay, measured from waitingTimer, after which an AI
    /// opponent replaces the wait for a human.
    /// </summary>
    public float WAIT_FOR_AI_PLAYER_TIMEOUT_LOW = 11;
    public float WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH = 23;
    public MainMenuInterfaceManager menuManager;
    public GameObject versusRoom;
    public GameObject waitingRoom;
    public Image loadingRing;
    public RectTransform redBox;
    public RectTransform blueBox;
    public Text redName, blueName;
    public Text redStats, blueStats;
    public Text prizeText;
    public Button acceptButton;
    public Text challengeAcceptedText;
    public Vector2 redBoxTarget, blueBoxTarget;
    private bool opponentLeft;
    private float opponentLeftTimer;
    public bool insideRoom;
    private MultiplayerManager multiplayerManager;
    /// <summary>
    /// Time.time when the current wait began; both countdowns in WaitingForPlayers are measured
    /// from it.
    /// </summary>
    private float waitingTimer;
    protected float timeoutForAI = 0;
    public GameObject Timer;
    // Use this for initialization
    void Start() {

    }

    void OnEnable()
    {
        Debug.Log("IT STARTS");
        menuManager.menuMode = MenuMode.WaitingLobby;
        waitingTimer = Time.time;
        // Precondition: an object named MultiplayerManager with that component must be in the
        // scene, as Update reads this field every frame.
        multiplayerManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManager>();
        multiplayerManager.JoinRandomRoom();
        versusRoom.SetActive(false);
        acceptButton.gameObject.SetActive(true);
        // The float Random.Range includes both ends, so with the defaults the AI delay falls
        // between 11 and 24 seconds.
        timeoutForAI = Random.Range(WAIT_FOR_AI_PLAYER_TIMEOUT_LOW , WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH+1);

        if (Timer)
        {
            Timer.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        //Avoid a race condition
        if (multiplayerManager.inGame == true) {
            return;
        }
        if (multiplayerManager.opponentPlayerDataReceived == false) {

            WaitingForPlayers();
        } else if (multiplayerManager.opponentPlayerDataReceived == true) {

            insideRoom = true;

            InsideRoom();
        }


        if (opponentLeft)
        {
            opponentLeftTimer += Time.deltaTime;

            // After PLAYER_LEFT_TIMEOUT seconds everything a match needs is undone: opponent data
            // and both accept flags are cleared, the waiting room and accept button return, and
            // both countdowns restart with a fresh AI delay.
            if (opponentLeftTimer >= PLAYER_LEFT_TIMEOUT)
            {
                opponentLeft = false;
                opponentLeftTimer = 0;
                multiplayerManager.opponentPlayerDataReceived = false;

                waitingRoom.SetActive(true);
                acceptButton.gameObject.SetActive(true);
                versusRoom.SetActive(false);
                insideRoom = false;
                waitingTimer = Time.time;
                challengeAcceptedText.text = "Opponent left the room";
                multiplayerManager.clientAccepted = false;
                multiplayerManager.opponentAccepted = false;
                timeoutForAI = Random.Range(WAIT_FOR_AI_PLAYER_TIMEOUT_LOW, WAIT_FOR_AI_PLAYER_TIMEOUT_HIGH + 1);

            }
        }

        if (menuManager.menuMode == MenuMode.Lobby)
        {
            VersusScreen();
        }
    }

    void VersusScreen()
    {

        // A Lerp of 0.05 per frame closes 5% of the remaining gap, so a box 200 units away moves
        // 10, then 9.5, and so on; the speed depends on frame rate.
        redBox.anchoredPosition = Vector2.Lerp(redBox.anchoredPosition, redBoxTarget, 0.05f);
        blueBox.anchoredPosition = Vector2.Lerp(blueBox.anchoredPosition, blueBoxTarget, 0.05f);

        if (multiplayerManager.opponentAccepted == true)
        {
            challengeAcceptedText.text = "Opponent has accepted";

        }

        // Needs both accept flags; when a Timer object is assigned it is only activated here,
        // otherwise the game starts at once.
        if (multiplayerManager.clientAccepted == true
            && multiplayerManager.opponentAccepted == true
            && multiplayerManager.inGame == false)
        {

            challengeAcceptedText.text = "Game starts in";
            if (Timer)
            {
                Timer.SetActive(true);
            }
            else {
                StartGame();
            }
        }
    }

    public void StartGame() {
        MultiplayerManager.gameInfo();
        menuManager.SwitchToInGame();
        ServerController.serverController.StartGame();
    }

    /// <summary>
    /// Photon calls this by name; clearing opponentAccepted and hiding the accept button stops
    /// VersusScreen from starting a game during the grace period.
    /// </summary>
    void OnPhotonPlayerDisconnected()
    {
        opponentLeft = true;
        Debug.Log("Opponent Has Disconnected");
        challengeAcceptedText.text = "Opponent has left the room.";
        multiplayerManager.opponentAccepted = false;
        acceptButton.gameObject.SetActive(false);
    }

    public void AcceptFight()
    {
        multiplayerManager.AcceptChallenge();
        challengeAcceptedText.text = "You have accepted";
        multiplayerManager.clientAccepted = true;
        acceptButton.gameObject.SetActive(false);
    }

    void WaitingForPlayers()
    {
        //Formula to find remaining time
        int waitTimeRemaining = (int)((WAIT_FOR_PLAYER_TIMEOUT - Time.time) + waitingTimer);
        // Both are the timeout minus elapsed time, truncated: with waitingTimer 10 and Time.time
        // 30.4, the wait shows 61 - 20.4 = 40.6 → 40, and an AI delay of 15 gives -5.
        int timeForRandom = (int)((timeoutForAI - Time.time) + waitingTimer);

        // Falls back to an AI opponent when either countdown reaches zero, the device has no
        // connection, or the network is turned off.
        if (timeForRandom <= 0 || waitTimeRemaining <= 0
            || Application.internetReachability == NetworkReachability.NotReachable
            || !multiplayerManager.useNetwork  )
        {
                          multiplayerManager.AIOpponent();
                
                     insideRoom = true;
                     // Calls InsideRoom directly, so opponentData must already hold PLAYER_NAME
                     // and LEVEL once AIOpponent returns.
                     InsideRoom();
        }
        else {

            GameObject.Find("Timer").GetComponent<Text>().text = waitTimeRemaining.ToString();
        }
    }

    void InsideRoom()
    {
        waitingRoom.SetActive(false);
        versusRoom.SetActive(true);

        // The room owner plays blue and the joiner red; the opponent's name and level come from
        // opponentData.
        if (multiplayerManager.roomOwner == true)
        {
            multiplayerManager.isRed = false;
            blueName.text = PlayerStats.playerName;
            redName.text = (string) multiplayerManager.opponentData["PLAYER_NAME"];
            redStats.text = multiplayerManager.opponentData["LEVEL"].ToString();
            blueStats.text = PlayerStats.level.ToString();
        }
        else {
            multiplayerManager.isRed = true;
            redName.text = PlayerStats.playerName;
            blueName.text = (string) multiplayerManager.opponentData["PLAYER_NAME"];
            blueStats.text = multiplayerManager.opponentData["LEVEL"].ToString();
            redStats.text = PlayerStats.level.ToString();
        }

        prizeText.text = multiplayerManager.defeatPrize.ToString();

        menuManager.menuMode = MenuMode.Lobby;
    }

    public void BackToMenu()
    {
        insideRoom = false;
        FindObjectOfType<MainMenuInterfaceManager>().SwitchToMainMenu();
    }
}
