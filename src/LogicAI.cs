/*
 * Plays the AI opponent's turns (on the MultiplayerManager object). When it is the AI's turn in a
 * started game and every ball is at rest, it waits thinkTime, then looks at each ball still on the
 * table against each pocket in targetsAI, takes the straightest cut and aims the cue ball at the
 * ghost-ball point (the ball's place less two radii along the ball-to-pocket line) with a random
 * error of up to maxError degrees divided by MultiplayerManager.AISkill, and shoots.
 */
using UnityEngine;

public class LogicAI : MonoBehaviour {

	public TargetsAI targetsAI;
	public float thinkTime = 1f;
	public float maxError = 6f;

	float waited;

	void Update () {
		MultiplayerManager mm = MultiplayerManager.instance;
		ServerController server = ServerController.serverController;
		CueController cue = InGameScreen.cueController;
		FOGGameManager manager = mm ? mm.gameManager : null;
		if (!mm || !mm.playWithAI || !mm.inGame || !server || server.isMyQueue || !server.gameStarted
			|| !cue || !manager || manager.shotInProgress || manager.gameOver || !cue.allIsSleeping) {
			waited = 0;
			return;
		}
		waited += Time.deltaTime;
		if (waited < thinkTime)
			return;
		waited = 0;
		Play(cue, Mathf.Max(1, mm.AISkill));
	}

	void Play (CueController cue, int skill) {
		if (!targetsAI)
			targetsAI = FindObjectOfType<TargetsAI>();
		Vector3 cueBall = cue.ballController.transform.position;
		Vector3 aim = Vector3.zero;
		float best = -2f;
		float distance = 0;
		foreach (BallController ball in cue.ballControllers) {
			if (ball.id == 0 || ball.ballIsOut)
				continue;
			Vector3 place = ball.transform.position;
			if (aim == Vector3.zero) {
				aim = CueController.Flat(place - cueBall);
				distance = aim.magnitude;
			}
			if (!targetsAI)
				continue;
			foreach (Target target in targetsAI.targets) {
				Vector3 pocket = target.targetCollider ? target.targetCollider.transform.position : target.transform.position;
				Vector3 toPocket = CueController.Flat(pocket - place);
				Vector3 toGhost = CueController.Flat(place - toPocket.normalized * 2f * cue.ballRadius - cueBall);
				float straightness = Vector3.Dot(toGhost.normalized, toPocket.normalized);
				if (straightness > best) {
					best = straightness;
					aim = toGhost;
					distance = toGhost.magnitude + toPocket.magnitude;
				}
			}
		}
		if (aim == Vector3.zero)
			return;
		float error = Random.Range(-maxError, maxError) / skill * Mathf.Deg2Rad;
		aim = aim.normalized;
		aim = new Vector3(aim.x * Mathf.Cos(error) + aim.z * Mathf.Sin(error), 0, aim.z * Mathf.Cos(error) - aim.x * Mathf.Sin(error));
		float power = Mathf.Clamp(0.3f + distance / 50f, 0.3f, 1f);
		Debug.Log("AI shoots: skill " + skill + ", error " + (error * Mathf.Rad2Deg) + " degrees, power " + power);
		cue.Shoot(aim, power, 0, 0);
	}
}
