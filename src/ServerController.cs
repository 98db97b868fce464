/*
 * This player's side of a match (on the MultiplayerManager object): names, coins, prize, levels,
 * the opponent's network ID and whose turn it is. StartGame marks this side ready in the room
 * (both sides against the AI) and starts the game; with no room it makes an offline room and
 * starts there once the room is joined;
 * FOGGame answers with ReadyToPlayClient once both sides are ready, which hides the waiting
 * overlay and hands the cue to the player on turn.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ServerController : MonoBehaviour {

	public static ServerController serverController;
	public static LogicAI logicAI;

	public string myName;
	public string otherName;
	public int coins;
	public int otherCoins;
	public int prize;
	public int myLevel;
	public int othersLevel;
	public int otherNetworkPlayer;
	public bool _isMyQueue;
	public ServerMessenger serverMessenger;
	[System.NonSerialized]
	public bool gameStarted;

	bool readyPending;

	public bool isMyQueue {
		get { return _isMyQueue; }
		set { _isMyQueue = value; }
	}

	void Awake () {
		if (!serverMessenger)
			serverMessenger = GetComponent<ServerMessenger>();
	}

	public void StartGame () {
		MultiplayerManager mm = MultiplayerManager.instance;
		if (mm.inGame)
			return;
		myLevel = PlayerStats.level;
		gameStarted = false;
		mm.canControlCue = false;
		mm.canRotateCue = false;
		if (!PhotonNetwork.inRoom) {
			Debug.Log("No room: playing in an offline room");
			if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
				PhotonNetwork.Disconnect();
			PhotonNetwork.offlineMode = true;
			readyPending = true;
			PhotonNetwork.CreateRoom(string.Empty, new RoomOptions(), TypedLobby.Default);
			return;
		}
		SetReady();
		mm.Game();
	}

	void SetReady () {
		MultiplayerManager mm = MultiplayerManager.instance;
		Hashtable properties = new Hashtable();
		if (mm.playWithAI || !mm.isRed)
			properties[FOGGame.PROPERTIES_PLAYER1_READY] = true;
		if (mm.playWithAI || mm.isRed)
			properties[FOGGame.PROPERTIES_PLAYER2_READY] = true;
		Debug.Log("Ready: " + properties.ToStringFull());
		MultiplayerManager.UpdateRoom(true, properties);
	}

	void OnJoinedRoom () {
		// The offline room made for this game: the match starts from it as from a room on the
		// relay, once MultiplayerManager has taken the room's coins and turn. The player keeps
		// the lobby's colour, which the game-over screen reads as roomOwner (the blue side).
		if (!readyPending)
			return;
		readyPending = false;
		MultiplayerManager.instance.roomOwner = !MultiplayerManager.instance.isRed;
		SetReady();
		MultiplayerManager.instance.Game();
	}

	public void ReadyToPlayClient () {
		Debug.Log("Both ready, " + (_isMyQueue ? "my turn" : "opponent's turn"));
		gameStarted = true;
		InGameScreen screen = FindObjectOfType<InGameScreen>();
		if (screen)
			screen.StopWaiting();
		MultiplayerManager.instance.canControlCue = _isMyQueue;
		MultiplayerManager.instance.canRotateCue = _isMyQueue;
	}

	public void WantToPlayAgain (int player) {
		Debug.Log("Want to play again with player " + player);
		MultiplayerManager.instance.SendRPCToNetworkPlayer("SpectatorAccepted", player);
	}
}
