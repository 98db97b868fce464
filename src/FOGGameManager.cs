/*
 * Judges each shot of one game (added to the MultiplayerManager object by MultiplayerManager.Game).
 * The side that shot (this player, or the AI played here) waits until every ball is at rest and
 * then applies the rules once: a potted cue ball, or a ball sent off the table (KeepBallOnTable),
 * is a foul: the cue ball goes back to its start, the turn passes and the other player gets the
 * ball in hand; a shot that pots nothing passes the turn; potting keeps it. With one ball or none
 * left on the table, practice shows its finish popup and a match ends with the player on turn as
 * the winner. In a network game the outcome goes to the other side, which applies it. An opponent
 * who leaves during play makes this player the winner. The game plays Global's level music, and the
 * menu music comes back when the game is gone.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class FOGGameManager : MonoBehaviour {

	public bool needToChangeQueue;
	public bool needToForceChangeQueue;
	public bool setMoveInTable;
	public string gameInfoErrorText = string.Empty;
	public bool mainBallIsOut;
	public bool playerDisconnected;
	[System.NonSerialized]
	public bool shotInProgress;
	[System.NonSerialized]
	public bool gameOver;

	bool localShot;
	int potted;
	float shotTime;
	int levelAtStart, levelAfter;
	bool opponentLevelUp;

	void Start () {
		if (ServerController.serverController)
			levelAtStart = ServerController.serverController.othersLevel;
		if (Global.myInstance)
			Global.myInstance.LevelMusic();
		// Practice has no ready handshake, so nothing else takes the waiting overlay away.
		InGameScreen screen = FindObjectOfType<InGameScreen>();
		if (screen && screen.practiceMode)
			screen.StopWaiting();
	}

	void OnDestroy () {
		if (Global.myInstance)
			Global.myInstance.MenuMusic();
		// The opening game-over screen destroys this: it now gets what came before it listened.
		if (levelAfter > 0 && ServerController.serverController)
			ServerController.serverController.othersLevel = levelAfter;
		GameOverScreen screen = FindObjectOfType<GameOverScreen>();
		if (opponentLevelUp && screen) {
			Hashtable up = new Hashtable();
			up[OpponentLevelUp()] = true;
			screen.OnPhotonCustomRoomPropertiesChanged(up);
		}
	}

	static string OpponentLevelUp () {
		return MultiplayerManager.instance.isRed ? FOGGame.PROPERTIES_PLAYER1_LEVELUP : FOGGame.PROPERTIES_PLAYER2_LEVELUP;
	}

	// The opponent's game-over screen sends its level-up flag and stats (its new level); both can
	// come before this side's screen opens, which still scores the match at the level played.
	void OnPhotonCustomRoomPropertiesChanged (Hashtable changed) {
		if (changed.ContainsKey(OpponentLevelUp()) && (bool)changed[OpponentLevelUp()] && !FindObjectOfType<GameOverScreen>())
			opponentLevelUp = true;
	}

	[PunRPC]
	void PlayerStatsReceived (Hashtable stats) {
		ServerController server = ServerController.serverController;
		if (!server || FindObjectOfType<GameOverScreen>())
			return;
		levelAfter = server.othersLevel;
		server.othersLevel = levelAtStart;
	}

	public void OnShot (bool local) {
		shotInProgress = true;
		localShot = local;
		shotTime = Time.time;
		potted = 0;
		needToChangeQueue = needToForceChangeQueue = setMoveInTable = mainBallIsOut = false;
		gameInfoErrorText = string.Empty;
	}

	public void OnBallOut (BallController ball) {
		if (ball.id != 0)
			potted++;
	}

	void Update () {
		CueController cue = InGameScreen.cueController;
		if (shotInProgress && localShot && !gameOver && cue && cue.allIsSleeping && Time.time - shotTime > 0.3f)
			Judge(cue);
	}

	void Judge (CueController cue) {
		shotInProgress = false;
		cue.StopBalls();
		MultiplayerManager mm = MultiplayerManager.instance;
		ServerController server = ServerController.serverController;
		BallController cueBall = cue.ballController;
		if (cueBall.ballIsOut) {
			mainBallIsOut = true;
			gameInfoErrorText = "potted the cue ball";
			cueBall.Place(cueBall.initialPosition);
		}
		if (mainBallIsOut)
			needToChangeQueue = needToForceChangeQueue = setMoveInTable = true;
		else if (potted == 0)
			needToChangeQueue = true;
		string shooter = !server ? PlayerStats.playerName : server.isMyQueue ? server.myName : server.otherName;
		Debug.Log(shooter + " potted " + potted + (mainBallIsOut ? ", foul: " + gameInfoErrorText : string.Empty) + (!server ? string.Empty : needToChangeQueue ? ", turn passes" : ", plays again"));
		if (mainBallIsOut)
			Global.Popup(shooter + " " + gameInfoErrorText, MainMenuInterfaceManager.SoundEffect(MainMenuInterfaceManager.SFX.Foul));
		if (server && needToChangeQueue)
			SetTurn(!server._isMyQueue);
		bool over = cue.BallsOnTable() <= 1;
		bool online = server && server.serverMessenger && server.serverMessenger.isOnline;
		if (online)
			server.serverMessenger.SendOutcome(!needToChangeQueue, setMoveInTable, mainBallIsOut ? gameInfoErrorText : string.Empty, over);
		if (setMoveInTable) {
			if (online)
				mm.GetComponent<PhotonView>().RPC("MakeRemoteGlow", PhotonTargets.Others);
			else if (!server || server.isMyQueue)
				FOGGame.me.ShowHand(cueBall.transform);
		}
		if (online)
			mm.TurnCompleted();
		if (over)
			End();
	}

	/// <summary>
	/// The other side's copy of the shooter's outcome; ball places and balls out are the shooter's.
	/// </summary>
	public void ApplyOutcome (float[] places, bool[] outs, bool shooterKeepsTurn, bool ballInHand, string foul, bool over) {
		CueController cue = InGameScreen.cueController;
		shotInProgress = false;
		cue.StopBalls();
		foreach (BallController ball in cue.ballControllers)
			if (ball.id < outs.Length && 2 * ball.id + 1 < places.Length)
				ball.Place(new Vector3(places[2 * ball.id], 0, places[2 * ball.id + 1]), outs[ball.id]);
		setMoveInTable = ballInHand;
		mainBallIsOut = foul != string.Empty;
		gameInfoErrorText = foul;
		if (mainBallIsOut)
			Global.Popup(ServerController.serverController.otherName + " " + foul, MainMenuInterfaceManager.SoundEffect(MainMenuInterfaceManager.SFX.Foul));
		SetTurn(!shooterKeepsTurn);
		if (over)
			End();
	}

	void SetTurn (bool mine) {
		ServerController.serverController._isMyQueue = mine;
		MultiplayerManager.instance.canControlCue = mine;
		MultiplayerManager.instance.canRotateCue = mine;
		Debug.Log(mine ? "My turn" : "Opponent's turn");
	}

	void End () {
		InGameScreen screen = FindObjectOfType<InGameScreen>();
		if (screen.practiceMode) {
			FOGGame.me.PracticeCheck();
			return;
		}
		Debug.Log("Game over, winner: " + (ServerController.serverController.isMyQueue ? "me" : "opponent"));
		gameOver = true;
		MultiplayerManager.instance.canControlCue = false;
		MultiplayerManager.instance.canRotateCue = false;
		screen.OnGameOver();
	}

	void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer) {
		MultiplayerManager mm = MultiplayerManager.instance;
		if (!mm.inGame || mm.playWithAI || !ServerController.serverController)
			return;
		Debug.Log("Opponent left the game");
		playerDisconnected = true;
		if (gameOver)
			return;
		gameOver = true;
		shotInProgress = false;
		ServerController.serverController._isMyQueue = true;
		FindObjectOfType<InGameScreen>().OnGameOver();
	}
}
