/*
 * Runs the post-match screen. OnEnable tears down the finished game, clears the ready and level-up
 * room properties, and fills in names and levels. It then awards coins and XP and publishes
 * whether this player levelled up. Update slides the two player boxes into place and, once
 * clientAccepted and opponentAccepted are both set on the MultiplayerManager, picks who moves
 * first and starts the next game. A departing opponent disables the rematch and sends the player
 * back to the menu after PLAYER_LEFT_TIMEOUT seconds.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameOverScreen : MonoBehaviour
{
    public const float WAIT_FOR_PLAYER_TIMEOUT = 61f;
    public const float PLAYER_LEFT_TIMEOUT = 3f;

    public MainMenuInterfaceManager menuManager;
    public GameObject versusRoom;
    public GameObject waitingRoom;
    public Image loadingRing;
    public RectTransform redBox;
    public RectTransform blueBox;
    public Text redName;
    public Text blueName;
    public Text redStats;
    public Text blueStats;

    public OnPlayerGameOverGUI redWin;
    public OnPlayerGameOverGUI blueWin;

    public Button acceptButton;
    public Text challengeAcceptedText;
    /// <summary>
    /// Anchored positions that the red and blue boxes ease toward in VersusScreen.
    /// </summary>
    public Vector2 redBoxTarget;
    public Vector2 blueBoxTarget;

    public Text prizeText;

    public bool opponentLeft;
    float opponentLeftTimer;
    public bool insideRoom;

    MultiplayerManager multiplayerManager;
    float waitingTimer;

    /// <summary>
    /// Starting box positions are taken in Awake and restored in OnDisable, so the slide-in replays
    /// each time the screen opens.
    /// </summary>
    protected Vector2 blueBoxStart;
    protected Vector2 redBoxStart;

    /// <summary>
    /// Static, so the flag outlives this instance; it is cleared in OnEnable before AwardXP may set
    /// it.
    /// </summary>
    public static bool levelUp = false;
    void Awake()
    {
        blueBoxStart = blueBox.anchoredPosition;
        redBoxStart = redBox.anchoredPosition;
    }

    public GameObject Timer;
    
    void OnEnable()
    {
        Debug.Log("IT ENDS");
        waitingTimer = Time.time;	
        multiplayerManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManager>();
        multiplayerManager.inGame = false;
        // The incremented round decides in VersusScreen who takes the first turn of the rematch.
        multiplayerManager.round++;
        multiplayerManager.roomProperties["Player 1 Ready"] = false;
        multiplayerManager.roomProperties["Player 2 Ready"] = false;
        multiplayerManager.roomProperties["Player 1 Level Up"] = false;
        multiplayerManager.roomProperties["Player 2 Level Up"] = false;
        // Pushes the cleared ready and level-up flags so the new values reach the room.
        MultiplayerManager.UpdateRoom();
        versusRoom.SetActive(true);

        acceptButton.gameObject.SetActive(true);
        insideRoom = true;

        prizeText.text = multiplayerManager.defeatPrize.ToString();
        InsideRoom();
        // Reset clears both accept flags, so the AI auto-accept further down must come after it.
        Reset();
        RectTransform UICue = GameObject.Find("UICue").GetComponent<RectTransform>();
        UICue.rotation = Quaternion.identity;
        UICue.anchoredPosition = new Vector2(-Screen.width,0);
        // stop previous game
        if (multiplayerManager.game)
        {
            Destroy(multiplayerManager.game);
        }
        if (multiplayerManager.gameManager)
        {
            // A disconnect seen during play is handled here as if the opponent left, before the
            // game manager is destroyed.
            if(multiplayerManager.gameManager.playerDisconnected)
            {
                OnPhotonPlayerDisconnected(null);
            }
            Destroy(multiplayerManager.gameManager);
        }
        if(multiplayerManager.playWithAI)
        {
            multiplayerManager.opponentAccepted = true;
        }
        levelUp = false;
        blueStats.text = multiplayerManager.isRed ? ServerController.serverController.othersLevel.ToString() : ServerController.serverController.myLevel.ToString();
        redStats.text = multiplayerManager.isRed ? ServerController.serverController.myLevel.ToString() : ServerController.serverController.othersLevel.ToString();
        // AwardPrize copies myLevel into PlayerStats.level, and AwardXP then uses that as the base
        // for its level-up check, so this order matters.
        AwardPrize();
        AwardXP();
        if (!multiplayerManager.playWithAI)
        {
            // Marks the opponent's data as not yet received before this side sends its own stats.
            multiplayerManager.opponentPlayerDataReceived = false;
            multiplayerManager.SendPlayerStats();
        }
        if(Timer != null)
        {
            Timer.SetActive(true);
        }
    }

    public static void AwardPrize()
    {
        // The player whose turn it was when the match ended counts as the winner, and an offline
        // single-player game always counts as a loss. A win adds the prize to coins and the
        // streak; a loss resets the streak to zero.
        bool win = ServerController.serverController.isMyQueue;
        InGameScreen igs = GameObject.FindObjectOfType<InGameScreen>();
        if(igs != null)
            if(igs.practiceMode)
                win = false;
        ServerController.serverController.coins += win ? ServerController.serverController.prize : 0;
        PlayerStats.coins = ServerController.serverController.coins;
        PlayerStats.level = ServerController.serverController.myLevel;
        PlayerStats.numberOfGames++;
        if(win)
        {
            PlayerStats.numberOfWins++;
            PlayerStats.currentStreak++;
            GameObject.FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Win);
        }
        else
        {
            PlayerStats.numberOfLosses++;
            PlayerStats.currentStreak = 0;
        }
    }

    public static void AwardXP()
    {
        if(ServerController.serverController == null)
        {
            return;
        }
        bool win = ServerController.serverController.isMyQueue;
        InGameScreen igs = GameObject.FindObjectOfType<InGameScreen>();
        if(igs != null)
            if(igs.practiceMode)
                win = false;
        int level = PlayerStats.level;
        Debug.Log("XP before: " +  PlayerStats.xp + "(Level "  + FOGGame.XPToLevel(PlayerStats.xp) + ")");
        // A loss earns a third of the award, truncated by the int cast: an award of 100 gives 100
        // for a win and 33 for a loss.
        int newXP = PlayerStats.xp + (int)((win ? 1f : 0.3333333333f) * FOGGame.XPAward(level, ServerController.serverController.othersLevel));
        PlayerStats.xp = newXP;
        Debug.Log("XP after: " +  PlayerStats.xp + "(Level "  + FOGGame.XPToLevel(PlayerStats.xp) + ")");
        int newXPLevel = FOGGame.XPToLevel(newXP);
        // A level-up is detected by comparing the level computed from the new XP with
        // PlayerStats.level from before the award.
        if( newXPLevel > level)
        {
            Debug.Log("Level up!");
            levelUp = true;
            PlayerStats.level = newXPLevel;
        }
        Hashtable properties = new Hashtable();
        // The red player writes the Player 2 key and the other player writes the Player 1 key;
        // OnPhotonCustomRoomPropertiesChanged maps these keys to redWin and blueWin.
        properties[MultiplayerManager.instance.isRed ? "Player 2 Level Up" : "Player 1 Level Up"] = levelUp;
        MultiplayerManager.UpdateRoom(true,properties);

    }

    void ResetRooms()
    {
        waitingRoom.SetActive(true);
        versusRoom.SetActive(false);
    }

    /// <summary>
    /// Returns the rematch state to nothing accepted: the button is visible, the message is
    /// cleared, both accept flags and the opponent-left flag are false and both timers restart.
    /// </summary>
    void Reset()
    {
        acceptButton.gameObject.SetActive(true);
        insideRoom = false;
        opponentLeft = false;
        opponentLeftTimer = 0f;
        waitingTimer = Time.time;
        challengeAcceptedText.text = string.Empty;
        multiplayerManager.clientAccepted = false;
        multiplayerManager.opponentAccepted = false;
    }
    void OnDisable()
    {
        blueBox.anchoredPosition = blueBoxStart;
        redBox.anchoredPosition = redBoxStart;
    }
    void Update()
    {
        // if opponent left wait desired time
        if (opponentLeft)
        {
            opponentLeftTimer += Time.deltaTime;
            if (opponentLeftTimer >= PLAYER_LEFT_TIMEOUT)
            {
                Reset();
                BackToMenu();
            }
        }

        if (multiplayerManager.clientAccepted)
        {
            challengeAcceptedText.text = "You want to play again";
        }
        VersusScreen();
    }

    void VersusScreen()
    {
        // Lerping by 0.05 each frame moves a box 5% of its remaining distance, so it eases in and
        // its speed depends on frame rate.
        redBox.anchoredPosition = Vector2.Lerp(redBox.anchoredPosition, redBoxTarget,0.05f);
        blueBox.anchoredPosition = Vector2.Lerp(blueBox.anchoredPosition, blueBoxTarget,0.05f);
        if (multiplayerManager.opponentAccepted)
        {
            challengeAcceptedText.text = "Opponent wants to play again";
        }
        if (multiplayerManager.clientAccepted && multiplayerManager.opponentAccepted)
        {
            // round is raised on every game-over screen, so the first turn alternates: on even
            // rounds the non-red player starts, and on odd rounds the red player does.
            if (multiplayerManager.round % 2 == 0)
            {
                ServerController.serverController._isMyQueue =!multiplayerManager.isRed;
            }
            else
            {
                ServerController.serverController._isMyQueue = multiplayerManager.isRed;
            }
            if (menuManager.menuMode == MenuMode.GameOverMenu )
            {
                MultiplayerManager.gameInfo();
            }
            menuManager.SwitchToInGame();
            ServerController.serverController.StartGame();
            if(Timer != null)
            {
                Timer.SetActive(false);
            }
        }
    }

    #region Photon
    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        opponentLeft = true;
        // otherPlayer is null when OnEnable forwards a disconnect that was noticed during play.
        if (otherPlayer != null)
        {
            Debug.Log("GameOverScreen OnPhoton<" + otherPlayer.name + ">Disconnected");
        }
        challengeAcceptedText.text = "Opponent has left the room.";
        multiplayerManager.opponentAccepted = false;
        if(Timer != null)
        {
            Timer.SetActive(false);
        }
        // Hiding the accept button stops a rematch request to a player who has gone.
        acceptButton.gameObject.SetActive(false);
    }

    void InsideRoom()
    {
        waitingRoom.SetActive(false);
        versusRoom.SetActive(true);
        // The room owner always appears in the blue box and the other player in the red box; each
        // box's OnWin gets isMyQueue from the viewpoint of that box's player.
        if (multiplayerManager.roomOwner)
        {
            blueName.text = PlayerStats.playerName;
            redName.text = (string)multiplayerManager.opponentData["PLAYER_NAME"];
            blueWin.OnWin(ServerController.serverController.isMyQueue);
            redWin.OnWin(!ServerController.serverController.isMyQueue);
        }
        else
        {
            redName.text = PlayerStats.playerName;
            blueName.text = (string)multiplayerManager.opponentData["PLAYER_NAME"];
            blueWin.OnWin(!ServerController.serverController.isMyQueue);
            redWin.OnWin(ServerController.serverController.isMyQueue);
        }

    }
    #endregion

    #region UI-BUTTONS
    public void BackToMenu()
    {
        FindObjectOfType<MainMenuInterfaceManager>().SwitchToMainMenu();
    }
    /// <summary>
    /// A request will be sent to other device to play again.
    /// </summary>
    public void AskToPlayAgain()
    {
        // Against the AI the opponent accepts at once, so the coroutine below passes straight
        // through.
        if(multiplayerManager.playWithAI)
        {
            multiplayerManager.opponentAccepted = true;
        }
        MultiplayerManager.instance.clientAccepted = true;
        ServerController.serverController.WantToPlayAgain(ServerController.serverController.otherNetworkPlayer);
        StartCoroutine(WaitWhenOtherWantToPlayAgain());
        acceptButton.gameObject.SetActive(false);
    }

    IEnumerator WaitWhenOtherWantToPlayAgain()
    {
        Debug.Log("Ask if other wants to play. Wait for him to accept. WaitWhenOtherWantToPlayAgain from GameOverScreen. " + MultiplayerManager.instance.opponentAccepted + " "+ MultiplayerManager.instance.clientAccepted);
        // Polls once per frame until the opponent accepts, then waits 1.5 seconds before starting
        // the game.
        while (MultiplayerManager.instance.opponentAccepted == false)
        {
            yield return null;
        }
        Debug.Log("Other Has Accepted");
        yield return new WaitForSeconds(1.5f);
        MultiplayerManager.instance.Game();
    }

    public void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        Debug.Log("GameOverScreen says Room properties changed:\n" + PhotonNetwork.room.customProperties.ToStringFull());
        MultiplayerManager.instance.roomProperties.Merge(propertiesThatChanged);
        // Each key must be present and true to show a level-up; Player 1 maps to the blue box and
        // Player 2 to the red box.
        if (propertiesThatChanged.ContainsKey("Player 1 Level Up") && (bool)propertiesThatChanged["Player 1 Level Up"])
        {
            blueWin.OnLevelUp();
        }
        if (propertiesThatChanged.ContainsKey("Player 2 Level Up") && (bool)propertiesThatChanged["Player 2 Level Up"])
        {
            redWin.OnLevelUp();
        }
    }
    #endregion
}
