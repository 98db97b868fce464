/*
 * The cue. On this player's turn, with every ball at rest, the mouse (projected onto the table
 * through the current camera) aims it at the cue ball. On the desktop, holding the mouse button
 * and pulling away from where it was pressed draws the cue back (cueDisplacement) and releasing
 * shoots; on touch screens letting go of the force slider shoots. Power is cueDisplacement /
 * cueMaxDisplacement of maxSpeed. Spin from the circular slider is kept until the shot and acts on
 * the cue ball at its first contact. The collision sphere marks the ghost ball: where the cue ball
 * would first touch another ball along the aim (or the cushion when nothing is in the way).
 * Whatever is not wired is found in the game object by name or component.
 */
using UnityEngine;

public class CueController : MonoBehaviour {

	public BallController[] ballControllers;
	public BallController ballController;
	public float ballRadius = 0.5f;
	public GameObject collisionSphere;
	public Camera currentCamera;
	public Camera mainCamera;
	public Camera camera3D;
	public bool allIsSleeping = true;
	public float cueDisplacement;
	public float cueMaxDisplacement = 5f;
	public float maxSpeed = 50f;
	public float spinFactor = 0.4f;
	public bool inTouchForceSlider;
	public bool cueForceisActive;
	public FOGGameManager gameManager;
	public FOGCircularSlider circularSlider;
	public FOGBallPivotController ballPivot;

	Vector3 aim = Vector3.right;
	Vector3 pressPoint;
	bool pulling;
	float spinX, spinZ;
	Vector2 shotSpin;
	float shotSpeed;
	bool spinPending;
	Bounds table;
	bool hasTable;

	void Awake () {
		InGameScreen.cueController = this;
		Transform root = transform.parent ? transform.parent : transform;
		if (ballControllers == null || ballControllers.Length == 0)
			ballControllers = root.GetComponentsInChildren<BallController>(true);
		foreach (BallController ball in ballControllers)
			if (ball.id == 0 && !ballController)
				ballController = ball;
		foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
			if (!collisionSphere && child.name == "Collision Sphere")
				collisionSphere = child.gameObject;
		foreach (Camera cam in root.GetComponentsInChildren<Camera>(true)) {
			if (!mainCamera && cam.name == "Main Camera") mainCamera = cam;
			if (!camera3D && cam.name == "3D Camera") camera3D = cam;
		}
		if (!mainCamera) mainCamera = currentCamera ? currentCamera : Camera.main;
		if (!currentCamera) currentCamera = mainCamera;
		KeepBallOnTable keeper = root.GetComponentInChildren<KeepBallOnTable>();
		if (keeper && keeper.GetComponent<Renderer>()) {
			table = keeper.GetComponent<Renderer>().bounds;
			hasTable = true;
		}
		if (!gameManager && MultiplayerManager.instance)
			gameManager = MultiplayerManager.instance.gameManager;
	}

	void Start () {
		if (!circularSlider) circularSlider = FindObjectOfType<FOGCircularSlider>();
		if (circularSlider) circularSlider.CircularSliderPress += OnSpin;
		if (!ballPivot) ballPivot = FindObjectOfType<FOGBallPivotController>();
		SetCamera(InGameScreen.is3D);
	}

	void OnDestroy () {
		if (circularSlider) circularSlider.CircularSliderPress -= OnSpin;
	}

	public void SetCamera (bool is3D) {
		if (!camera3D) is3D = false;
		if (camera3D) camera3D.gameObject.SetActive(is3D);
		if (mainCamera) mainCamera.gameObject.SetActive(!is3D);
		currentCamera = is3D ? camera3D : mainCamera;
		PlayerStats.is3D = is3D;
		Debug.Log("Camera set to " + (is3D ? "3D" : "2D"));
	}

	void OnSpin (FOGCircularSlider slider) {
		spinX = slider.displacementX;
		spinZ = slider.displacementZ;
		if (ballPivot) ballPivot.SetPosition(new Vector3(spinX, spinZ, 0));
	}

	void Update () {
		if (!ballController)
			return;
		allIsSleeping = AllResting();
		MultiplayerManager mm = MultiplayerManager.instance;
		bool myTurn = !ServerController.serverController || ServerController.serverController.isMyQueue;
		bool ready = allIsSleeping && myTurn && !(gameManager && (gameManager.shotInProgress || gameManager.gameOver));
		if (!ready) {
			pulling = false;
			cueForceisActive = false;
			return;
		}
		Vector3 point;
		if (mm.canRotateCue && !pulling && !inTouchForceSlider && MouseOnTable(out point)) {
			Vector3 direction = Flat(point - ballController.transform.position);
			if (direction.sqrMagnitude > 0.0001f)
				aim = direction.normalized;
		}
		if (mm.isTouchScreen) {
			if (cueForceisActive && !inTouchForceSlider) {
				cueForceisActive = false;
				if (mm.canControlCue && cueDisplacement > 0)
					Shoot(aim, cueDisplacement / cueMaxDisplacement, spinX, spinZ);
				cueDisplacement = 0;
			}
		}
		else if (mm.canControlCue) {
			if (Input.GetMouseButtonDown(0) && MouseOnTable(out pressPoint))
				pulling = true;
			if (pulling && MouseOnTable(out point))
				cueDisplacement = Mathf.Clamp(Flat(point - pressPoint).magnitude, 0, cueMaxDisplacement);
			if (pulling && !Input.GetMouseButton(0)) {
				pulling = false;
				if (cueDisplacement > 0.01f)
					Shoot(aim, cueDisplacement / cueMaxDisplacement, spinX, spinZ);
				cueDisplacement = 0;
			}
		}
		else
			pulling = false;
		PlaceCue();
	}

	/// <summary>
	/// Plays a shot: local ones (this player or the AI) are sent to the opponent and judged here
	/// when the balls stop; remote ones are only played and wait for the shooter's outcome.
	/// </summary>
	public void Shoot (Vector3 direction, float power, float spinSide, float spinFollow, bool local = true) {
		direction = Flat(direction);
		if (direction.sqrMagnitude < 0.000001f || !ballController)
			return;
		aim = direction.normalized;
		power = Mathf.Clamp01(power);
		Debug.Log("Shot: aim " + aim + " power " + power + " spin " + spinSide + ", " + spinFollow);
		PlaceCue();
		if (FOGGame.me) FOGGame.me.ShowHand(null);
		shotSpeed = power * maxSpeed;
		shotSpin = new Vector2(spinSide, spinFollow);
		spinPending = spinSide != 0 || spinFollow != 0;
		ballController.GetComponent<Rigidbody>().velocity = aim * shotSpeed;
		allIsSleeping = false;
		pulling = false;
		cueDisplacement = 0;
		spinX = spinZ = 0;
		if (gameManager) gameManager.OnShot(local);
		ServerController server = ServerController.serverController;
		if (local && server && server.serverMessenger)
			server.serverMessenger.SendShot(aim, power, spinSide, spinFollow);
		if (ballPivot) {
			ballPivot.SetPosition(Vector3.zero);
			ballPivot.Reset();
		}
	}

	/// <summary>
	/// First contact after a shot: follow (+) or draw (-) along the aim and side spin across it.
	/// </summary>
	public void OnCueBallContact () {
		if (!spinPending)
			return;
		spinPending = false;
		Vector3 right = new Vector3(aim.z, 0, -aim.x);
		ballController.GetComponent<Rigidbody>().velocity += (aim * shotSpin.y + right * shotSpin.x) * shotSpeed * spinFactor;
	}

	public void StopBalls () {
		spinPending = false;
		foreach (BallController ball in ballControllers)
			ball.Stop();
		allIsSleeping = true;
	}

	public int BallsOnTable () {
		int count = 0;
		foreach (BallController ball in ballControllers)
			if (!ball.ballIsOut)
				count++;
		return count;
	}

	bool AllResting () {
		foreach (BallController ball in ballControllers) {
			if (ball.ballIsOut || !ball.gameObject.activeInHierarchy)
				continue;
			Rigidbody body = ball.GetComponent<Rigidbody>();
			if (body && !body.IsSleeping() && body.velocity.sqrMagnitude > 0.01f)
				return false;
		}
		return true;
	}

	bool MouseOnTable (out Vector3 point) {
		point = Vector3.zero;
		if (!currentCamera)
			return false;
		Vector3 mouse = Input.mousePosition;
		Vector3 near = currentCamera.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, 1f));
		Vector3 far = currentCamera.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, 2f));
		float dy = far.y - near.y;
		if (Mathf.Abs(dy) < 0.000001f)
			return false;
		point = near + (far - near) * ((ballController.transform.position.y - near.y) / dy);
		return true;
	}

	void PlaceCue () {
		Vector3 cueBall = ballController.transform.position;
		transform.position = cueBall - aim * cueDisplacement;
		transform.rotation = Quaternion.Euler(0, Mathf.Atan2(aim.x, aim.z) * Mathf.Rad2Deg, 0);
		if (!collisionSphere)
			return;
		float reach = 2 * ballRadius;
		float best = ToCushion(cueBall);
		foreach (BallController ball in ballControllers) {
			if (ball == ballController || ball.ballIsOut)
				continue;
			Vector3 toBall = Flat(ball.transform.position - cueBall);
			float along = Vector3.Dot(toBall, aim);
			float side = toBall.sqrMagnitude - along * along;
			if (along <= 0 || side > reach * reach)
				continue;
			best = Mathf.Min(best, along - Mathf.Sqrt(reach * reach - side));
		}
		collisionSphere.transform.position = cueBall + aim * Mathf.Max(best, 0);
	}

	float ToCushion (Vector3 from) {
		if (!hasTable)
			return 0;
		float best = float.MaxValue;
		if (aim.x > 0.00001f) best = Mathf.Min(best, (table.max.x - ballRadius - from.x) / aim.x);
		if (aim.x < -0.00001f) best = Mathf.Min(best, (table.min.x + ballRadius - from.x) / aim.x);
		if (aim.z > 0.00001f) best = Mathf.Min(best, (table.max.z - ballRadius - from.z) / aim.z);
		if (aim.z < -0.00001f) best = Mathf.Min(best, (table.min.z + ballRadius - from.z) / aim.z);
		return best;
	}

	public static Vector3 Flat (Vector3 v) {
		return new Vector3(v.x, 0, v.z);
	}
}
