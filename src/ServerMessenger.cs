/*
 * Carries a match between the two sides (on the MultiplayerManager object, through its PhotonView).
 * The shooter sends the shot (cue ball place, aim, power, spin) and the other side plays it too;
 * when the balls stop the shooter sends the outcome (ball places and balls out, whether the
 * shooter keeps the turn, ball in hand, foul text, game over), which the other side applies as
 * it is. Chat lines go the same way. Nothing is sent against the AI or outside a room.
 */
using UnityEngine;

public class ServerMessenger : MonoBehaviour {

	public CueController cueController;

	public bool isOnline {
		get { return ServerController.serverController && !MultiplayerManager.instance.playWithAI && PhotonNetwork.inRoom; }
	}

	public void FindCueController () {
		cueController = InGameScreen.cueController ? InGameScreen.cueController : FindObjectOfType<CueController>();
		if (cueController)
			InGameScreen.cueController = cueController;
		Debug.Log(cueController ? "Cue controller found" : "No cue controller yet");
	}

	CueController Cue () {
		if (!cueController || cueController != InGameScreen.cueController)
			FindCueController();
		return cueController;
	}

	void Send (string method, params object[] args) {
		if (isOnline)
			GetComponent<PhotonView>().RPC(method, PhotonTargets.Others, args);
	}

	public void SendShot (Vector3 aim, float power, float spinSide, float spinFollow) {
		Vector3 from = Cue().ballController.transform.position;
		Send("ReceiveShot", from.x, from.z, aim.x, aim.z, power, spinSide, spinFollow);
	}

	[PunRPC]
	void ReceiveShot (float x, float z, float aimX, float aimZ, float power, float spinSide, float spinFollow) {
		Debug.Log("Opponent shot received");
		CueController cue = Cue();
		if (!cue)
			return;
		cue.ballController.Place(new Vector3(x, 0, z));
		cue.Shoot(new Vector3(aimX, 0, aimZ), power, spinSide, spinFollow, false);
	}

	public void SendOutcome (bool shooterKeepsTurn, bool ballInHand, string foul, bool over) {
		BallController[] balls = Cue().ballControllers;
		int count = 0;
		foreach (BallController ball in balls)
			count = Mathf.Max(count, ball.id + 1);
		float[] places = new float[2 * count];
		bool[] outs = new bool[count];
		foreach (BallController ball in balls) {
			places[2 * ball.id] = ball.transform.position.x;
			places[2 * ball.id + 1] = ball.transform.position.z;
			outs[ball.id] = ball.ballIsOut;
		}
		Send("ReceiveOutcome", places, outs, shooterKeepsTurn, ballInHand, foul, over);
	}

	[PunRPC]
	void ReceiveOutcome (float[] places, bool[] outs, bool shooterKeepsTurn, bool ballInHand, string foul, bool over) {
		Debug.Log("Opponent shot outcome received");
		FOGGameManager manager = MultiplayerManager.instance.gameManager;
		if (manager && Cue())
			manager.ApplyOutcome(places, outs, shooterKeepsTurn, ballInHand, foul, over);
	}

	public void SendChat (string message) {
		Send("ReceiveChat", message);
	}

	[PunRPC]
	void ReceiveChat (string message) {
		ProfileMessenger messenger = FindObjectOfType<ProfileMessenger>();
		if (messenger)
			messenger.ShowOpponentMessage(message);
	}
}
