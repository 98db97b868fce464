/*
 * One pool ball. id 0 is the cue ball. Start remembers where the ball stood. Entering a pocket
 * trigger marks the ball out, stops it and takes it off the table (the object is deactivated) and
 * tells the game manager. The cue ball's contacts let the cue controller apply the shot's spin.
 */
using UnityEngine;

public class BallController : MonoBehaviour {

	public int id;
	public bool ballIsOut;
	public Vector3 initialPosition;

	void Start () {
		initialPosition = transform.position;
	}

	void OnTriggerEnter (Collider other) {
		if (ballIsOut)
			return;
		Debug.Log("Ball " + id + " is in a pocket");
		ballIsOut = true;
		Stop();
		CueController cue = InGameScreen.cueController;
		if (cue && cue.gameManager)
			cue.gameManager.OnBallOut(this);
		gameObject.SetActive(false);
	}

	void OnCollisionEnter (Collision collision) {
		if (id == 0 && InGameScreen.cueController)
			InGameScreen.cueController.OnCueBallContact();
	}

	public void Stop () {
		Rigidbody body = GetComponent<Rigidbody>();
		if (!body)
			return;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Puts the ball back on the table at the given place (a potted ball comes back too), at rest.
	/// </summary>
	public void Place (Vector3 position, bool isOut = false) {
		ballIsOut = isOut;
		gameObject.SetActive(true);
		Stop();
		transform.position = new Vector3(position.x, transform.position.y, position.z);
		if (isOut)
			gameObject.SetActive(false);
	}
}
