/*
 * This player's side of a match (on the MultiplayerManager object): names, coins, prize, levels,
 * the opponent's network ID and whose turn it is. StartGame marks this side ready in the room
 * (both sides against the AI, in an offline room when there is no room) and starts the game;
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
			PhotonNetwork.CreateRoom(string.Empty, new RoomOptions(), TypedLobby.Default);
		}
		readyPending = true;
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
		// A room made for this game starts with both flags cleared, so they are set again; its
		// owner is this player, who is blue from now on, as LobbyPanel has it.
		if (!readyPending)
			return;
		MultiplayerManager.instance.isRed = !MultiplayerManager.instance.roomOwner;
		SetReady();
	}

	public void ReadyToPlayClient () {
		Debug.Log("Both ready, " + (_isMyQueue ? "my turn" : "opponent's turn"));
		readyPending = false;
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
