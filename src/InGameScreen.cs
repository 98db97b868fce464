/*
 * Drives the in-game overlay's slide and scale animations through a small state machine held in
 * mode. Each action (back to game, ask for menu, exit, game over) sets mode and restarts
 * animationStart, and Update lerps the profile panel, the controls and the exit prompt between
 * stored positions over animationTime seconds. The end of a transition turns cue control back on,
 * loads the main menu or hands over to the game-over screen. Cue input flags live on
 * MultiplayerManager.instance, so this screen turns them off while a prompt or popup is up.
 */
using UnityEngine;

using UnityEngine.UI;

using MG;

using FOG2;

public class InGameScreen : MonoBehaviour {

	public bool allowsFor3DMode = true;

	public bool practiceMode;

	public GameObject cameraButton;
	
	public static bool is3D = false;

	public GameObject _3DCameraControl;

	public RectTransform ProfilesAndMessaging;
	/// <summary>
	/// The layout position captured in Awake; the matching 1 field is where the panel sits during
	/// play.
	/// </summary>
	protected Vector2 ProfilesAndMessaging0;
	public Vector2 ProfilesAndMessaging1;
	
	public RectTransform Controls;
	protected Vector2 Controls0;
	public Vector2 Controls1;

	public RectTransform AreYouSure;

	public RectTransform WaitingForGame;

	public RectTransform PracticeModeOverlay;
	public GameObject PracticeFinishPopup;

	public float animationTime = 0.5f;

	protected bool areYouSureScreen, exitToMenu;

	protected float animationStart;

	public enum InGameMenuMode {
		Game,
		ExitPromptOn,
		ExitPromptOff,
		ExitingToMenu,
		GameOver
	}

	/// <summary>
	/// Cleared in OnEnable and found again lazily in Update, since the cue can appear after this
	/// screen is enabled.
	/// </summary>
	public static CueController cueController = null;

	public InGameMenuMode mode;

	protected MainMenuInterfaceManager menuManager;

	void Awake () {
		ProfilesAndMessaging0 = ProfilesAndMessaging.anchoredPosition;
		Controls0 = Controls.anchoredPosition;
		mode = InGameMenuMode.Game;
		menuManager = FindObjectOfType<MainMenuInterfaceManager>();
	}

	/// <summary>
	/// Resets the screen for a new match; the prompt is active but scaled flat, so it stays
	/// invisible until ExitPromptOn grows it.
	/// </summary>
	void OnEnable() {
		cueController = null;
		is3D = PlayerStats.is3D;
		WaitingForGame.gameObject.SetActive (true);
		if (!allowsFor3DMode) {
			is3D = false;
			if (cameraButton) cameraButton.SetActive(false);
			if (_3DCameraControl) _3DCameraControl.SetActive(false);
		}
		if (!is3D && _3DCameraControl) _3DCameraControl.SetActive (false);
		if (practiceMode) PracticeModeOverlay.gameObject.SetActive (true);
		else PracticeModeOverlay.gameObject.SetActive (false);
		Controls.gameObject.SetActive (true);
		exitToMenu = false;
		animationStart = Time.time;
		AreYouSure.gameObject.SetActive (true);
		AreYouSure.localScale = new Vector3 (0f,0f,1f);
		mode = InGameMenuMode.Game;
		prize.text = MultiplayerManager.instance.defeatPrize.ToString ();
		PracticeFinishPopup.SetActive (false);
	}

	void Start () {
	
	}

	public Text prize;

	void Update () {

		if (!cueController) {
			cueController = FindObjectOfType<CueController>();
			if (cueController) {
				// The force-slider flags are cleared once, on the frame the cue is found.
				cueController.inTouchForceSlider = false;
				cueController.cueForceisActive = false;
			}
		}

		switch (mode) {
		case InGameMenuMode.Game :
			// Lerp clamps its fraction, e.g. with animationTime 0.5 the panel is halfway 0.25 s
			// after animationStart and stays at the target from 0.5 s on.
			ProfilesAndMessaging.anchoredPosition = Vector2.Lerp (ProfilesAndMessaging0, ProfilesAndMessaging1, ((Time.time-animationStart)/animationTime));
			Controls.anchoredPosition = Vector2.Lerp (Controls0, Controls1, ((Time.time-animationStart)/animationTime));
			break;
		case InGameMenuMode.ExitPromptOn :
			MultiplayerManager.instance.canRotateCue = false;
			MultiplayerManager.instance.canControlCue = false;
			ProfilesAndMessaging.anchoredPosition = Vector2.Lerp (ProfilesAndMessaging1, ProfilesAndMessaging0, ((Time.time-animationStart)/animationTime));
			Controls.anchoredPosition = Vector2.Lerp (Controls1, Controls0, ((Time.time-animationStart)/animationTime));
			// Vector3.forward is (0,0,1), so the prompt grows in x and y while z stays at 1.
			AreYouSure.localScale = Vector3.Lerp (Vector3.forward, Vector3.one, ((Time.time-animationStart)/animationTime));
			break;
		case InGameMenuMode.ExitPromptOff :
			ProfilesAndMessaging.anchoredPosition = Vector2.Lerp (ProfilesAndMessaging0, ProfilesAndMessaging1, ((Time.time-animationStart)/animationTime));
			Controls.anchoredPosition = Vector2.Lerp (Controls0, Controls1, ((Time.time-animationStart)/animationTime));
			AreYouSure.localScale = Vector3.Lerp (Vector3.one, Vector3.forward, ((Time.time-animationStart)/animationTime));
			// Returns to Game once the scale is within 0.05 of flat; cue control comes back only
			// on this player's server turn, or in practice mode.
			if (Vector3.Distance (AreYouSure.localScale, Vector3.forward) <= 0.05f) {
				mode = InGameMenuMode.Game;
				if (ServerController.serverController && ServerController.serverController.isMyQueue) {
					MultiplayerManager.instance.canControlCue = true;
					MultiplayerManager.instance.canRotateCue = true;
				} else if (practiceMode) {
					MultiplayerManager.instance.canRotateCue = true;
					MultiplayerManager.instance.canControlCue = true;
				}
			}
			break;
		case InGameMenuMode.ExitingToMenu :
			// Once the prompt has shrunk to within 0.05 of flat, runs ShowInterstitial,
			// deactivates this screen and loads the main menu.
			if (AreYouSure.localScale != Vector3.zero) AreYouSure.localScale = Vector3.Lerp (Vector3.one, Vector3.forward, ((Time.time-animationStart)/animationTime));
			if (Vector3.Distance (AreYouSure.localScale, Vector3.forward) <= 0.05f) {
				// ok, time to go
				Global.ShowInterstitial ();
				gameObject.SetActive (false);
				Application.LoadLevel (MultiplayerManager.MAIN_MENU);
			}
			break;
		case InGameMenuMode.GameOver :
			ProfilesAndMessaging.anchoredPosition = Vector2.Lerp (ProfilesAndMessaging1, ProfilesAndMessaging0, ((Time.time-animationStart)/animationTime));
			Controls.anchoredPosition = Vector2.Lerp (Controls1, Controls0, ((Time.time-animationStart)/animationTime));
			// Lerps from the current scale, not a fixed start; the handover waits until the
			// profile panel is within 0.05 of its layout position.
			AreYouSure.localScale = Vector3.Lerp (AreYouSure.localScale, Vector3.forward, ((Time.time-animationStart)/animationTime));
			if (Vector2.Distance (ProfilesAndMessaging.anchoredPosition, ProfilesAndMessaging0) <= 0.05f) {
				menuManager.inGameMenu.gameObject.SetActive (false);
				menuManager.SwitchToGameOver ();
			}
			break;

		}
		// Refreshed every frame, so a change to practiceMode shows at once.
		if (practiceMode) PracticeModeOverlay.gameObject.SetActive (true);
		else PracticeModeOverlay.gameObject.SetActive (false);
	}

	public void OnBackToGame () {
		mode = InGameMenuMode.ExitPromptOff;
		animationStart = Time.time;
	}

	public void OnAskForMainMenu () {
		mode = InGameMenuMode.ExitPromptOn;
		animationStart = Time.time;
	}

	/// <summary>
	/// Toggles 3D view and passes it to the cue; this needs cueController to have been found by
	/// Update.
	/// </summary>
	public void OnAskForCamera () {
		is3D = !is3D;
		if (is3D) {
			if (_3DCameraControl) _3DCameraControl.SetActive (true);
		}	
		else if (_3DCameraControl) _3DCameraControl.SetActive (false);
	
		cueController.SetCamera (is3D);
	}
	
	public void OnExitToLobby () {
		MultiplayerManager.instance.AutoLobby = true;
		OnExitToMainMenu ();
	}

	/// <summary>
	/// Leaving a networked match counts as a loss: losses go up, the streak resets, the turn is
	/// released and XP is awarded. The game objects are destroyed at once while Update plays the
	/// exit animation.
	/// </summary>
	public void OnExitToMainMenu () {
		if (!practiceMode && ServerController.serverController) {
			PlayerStats.numberOfLosses++;
			PlayerStats.currentStreak = 0;
			ServerController.serverController.isMyQueue = false;
			GameOverScreen.AwardXP ();
		}
		mode = InGameMenuMode.ExitingToMenu;
		animationStart = Time.time;
		Destroy (MultiplayerManager.instance.gameManager);
		Destroy(MultiplayerManager.instance.game);
	}

	public void OnGameOver () {
		print ("OnGameOver");
		mode = InGameMenuMode.GameOver;
		animationStart = Time.time;
	}

	public void StopWaiting () {
		WaitingForGame.gameObject.SetActive (false);
	}

	/// <summary>
	/// Practice and games against the AI ignore the lost connection; otherwise the player leaves as
	/// if they had quit.
	/// </summary>
	public void OnDisconnectedFromPhoton () {
		if (MultiplayerManager.instance.playWithAI)
			return;
		Debug.Log ("Connection lost!");
		if (practiceMode || MultiplayerManager.instance.playWithAI) return;
		OnExitToMainMenu ();
	}

	public void OnPracticeFinished () {
		// Without a popup nothing happens; otherwise it freezes cue input and hides the controls
		// until OnPracticeResume reverses each step.
		if (PracticeFinishPopup) {
			Global.ShowInterstitial();
			PracticeFinishPopup.SetActive (true);
			MultiplayerManager.instance.canControlCue = false;
			MultiplayerManager.instance.canRotateCue = false;
			Controls.gameObject.SetActive (false);
		}
	}

	public void OnPracticeResume () {
		PracticeFinishPopup.SetActive (false);
		MultiplayerManager.instance.canControlCue = true;
		MultiplayerManager.instance.canRotateCue = true;
		Controls.gameObject.SetActive (true);


	}

}
