/*
 * Host: does the engine's part. Builds the two scenes in code the way the editor scenes held
 * them: scene 0 (preload with the loading screen) and scene 1 (main menu, waiting lobby and
 * versus screen, stats and options, game over, in-game UI, first-play name entry, popups and ads,
 * plus the MultiplayerManager, Global and branding objects that live on across loads), with the
 * fields and button handlers a scene would wire.
 */
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class Scenes
{
	public static GameObject gamePrefab, messagePrefab;
	public static RectTransform canvas;

	static RectTransform Canvas(string name)
	{
		RectTransform c = UI(name, null, 0, 0, Screen.width, Screen.height);
		c.gameObject.AddComponent<Canvas>();
		c.gameObject.layer = LayerMask.NameToLayer("Canvas");
		c.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		panels.Clear();
		markers.Clear();
		covers.Clear();
		return canvas = c;
	}

	public static void Preload()
	{
		RectTransform cv = Canvas("Canvas");
		RectTransform scr = Panel("Loading Screen", cv, 0, 0);
		LoadingScreen ls = scr.gameObject.AddComponent<LoadingScreen>();
		ls.loadingText = new string[] { "Loading...", "Chalking the cues...", "Racking the balls...", "Polishing the table..." };
		ls.textmesh = Label("Loading Text", scr, string.Empty, 0, -120);
		ls.loadingTexture = Img("Loading Texture", scr, 0, 60, 256, 128).gameObject;
		LoadRing ring = UI("Load Ring", scr, 0, -40, 120, 120).gameObject.AddComponent<LoadRing>();
		ring.timeStep = 0.1f;
		ring.balls = new GameObject[8];
		for (int i = 0; i < 8; i++)
		{
			float a = i * Mathf.PI / 4;
			ring.balls[i] = Img("Ring Ball " + (i + 1), ring.transform, 50 * Mathf.Cos(a), 50 * Mathf.Sin(a), 16, 16).gameObject;
		}
		Img("Spinner", scr, 400, -260, 48, 48).gameObject.AddComponent<LoadingSpinner>();
		Obj("Preload").AddComponent<PreloadController>();
	}

	public static void MainMenu()
	{
		// As in a scene, these are built on every load; the copies kept by DontDestroyOnLoad from an
		// earlier load make the new ones remove themselves.
		GameObject mm = Obj("MultiplayerManager");
		MultiplayerManager mp = mm.AddComponent<MultiplayerManager>();
		mm.AddComponent<ServerController>();
		mm.AddComponent<ServerMessenger>();
		mm.AddComponent<LogicAI>();
		mp.gamePrefab = gamePrefab;
		GameObject g = Obj("Global");
		Global global = g.AddComponent<Global>();
		AudioSource music = g.GetComponent<AudioSource>(); // added with Global, which requires it
		global.Game = "Pool";
		global.MoreGamersID = "pool";
		global.OneSignalAppID = "pool-push";
		global.defaultAd = new Texture2D(300, 250);
		global.webAds = new Texture2D[] { new Texture2D(300, 250), new Texture2D(300, 250) };
		global.Menu = Clip("Menu Music");
		global.Levels = Clip("Game Music");
		music.clip = global.Menu; // plays on awake, as a scene's music source would
		global.showFPS = true;
		global.takesScreenshots = true;
		global.screenshotsEvery = 60f;
		global.FogAPI = Obj("Branding Bar").AddComponent<BrandingBar>();
		Set(global.FogAPI, "showAndroid", true);   // one store button on the bar
		Set(global.FogAPI, "googleMoreGames", "https://store.example/pool");
		SoundManager sm = Obj("Sound Manager").AddComponent<SoundManager>();
		sm.voiceAudioSource = sm.gameObject.AddComponent<AudioSource>();
		sm.sfxAudioSource = sm.gameObject.AddComponent<AudioSource>();
		sm.loopAudioSource = sm.gameObject.AddComponent<AudioSource>();
		sm.shootSound = new AudioClip[] { Clip("Shoot") };
		sm.hitSound = new AudioClip[] { Clip("Hit") };
		sm.splashSound = new AudioClip[] { Clip("Pocket") };
		sm.waterLoop = Clip("Ambience Loop");

		RectTransform cv = Canvas("Canvas");
		MainMenuInterfaceManager mmi = Obj("Interface", cv).AddComponent<MainMenuInterfaceManager>();
		mmi.mainMenuTargetPosition = new Vector2(-1024, 0);
		mmi.subMenuTargetPosition = new Vector2(1024, 0);
		string[] sfx = { "Click", "Clock", "Match", "Win", "LevelUp", "NoCoins", "Chat", "Foul", "Coins",
			"AmbienceLobby", "AmbienceGame", "RandomGameSound1", "RandomGameSound2" };
		foreach (string s in sfx) Set(mmi, s, Clip(s));

		mmi.mainMenu = MainMenuPanel(cv, mmi);
		mmi.waitingLobby = Lobby(cv, mmi);
		mmi.statsMenu = Stats(cv, mmi);
		mmi.gameOverMenu = GameOver(cv, mmi);
		mmi.inGameMenu = InGame(cv, mmi.waitingLobby);
		mmi.firstPlayEver = FirstPlay(cv);

		// Always on top of the screens: the in-game markers, then the popup.
		foreach (string m in new string[] { "Hand", "Wrong Ball" })
		{
			Image marker = Img(m, cv, 0, 0, 48, 48);
			marker.color = new Color(1, 1, 1, 0);
			markers.Add(marker.gameObject);
		}
		RectTransform uiCue = UI("UICue", cv, -1024, 0, 400, 12);
		uiCue.gameObject.AddComponent<Image>();
		ModelToUI m2ui = uiCue.gameObject.AddComponent<ModelToUI>();
		m2ui.positionObj = "Cue Tip";
		m2ui.rotationObj = "Cue";
		mp.UICue = uiCue;

		FOGPopup popup = Obj("Popup Box", cv).AddComponent<FOGPopup>();
		RectTransform box = Panel("Popup", popup.transform, 0, 0, false, 500, 240);
		popup.popup = box.gameObject;
		popup.text = Label("Popup Text", box, string.Empty, 0, 30, 460, 120);
		popup.audio = box.gameObject.AddComponent<AudioSource>();
		popup.audio.playOnAwake = true;
		Btn("Dismiss", box, "OK", () => popup.popup.SetActive(false), 0, -80, 160);
		Obj("Daily Bonus").AddComponent<DailyBonus>().popup = popup;
	}

	static RectTransform MainMenuPanel(RectTransform cv, MainMenuInterfaceManager mmi)
	{
		RectTransform p = Panel("Main Menu", cv, 0, 0);
		MainMenuPanel mp = p.gameObject.AddComponent<MainMenuPanel>();
		mp.canvas = cv.GetComponent<Canvas>();
		Label("Title", p, "Pool", 0, 260);
		mp.debugText = Label("Debug Text", p, string.Empty, 0, -280);

		Button quick = Btn("Quick Match", p, "Quick Match", mmi.SwitchToWaitingLobby, 0, 120);
		mp.quickMatchButton = quick;
		mp.quickMatchText = quick.GetComponentInChildren<Text>();
		mp.AutoLobby = UI("Auto Lobby", p, 0, 0, 1, 1, false).gameObject;
		Btn("Practice", p, "Practice", mmi.SwitchToPractice, 0, 50);
		Btn("Stats", p, "Stats & Options", mmi.SwitchToStats, 0, -20);

		// The fee sits on the Quick Match button; its cover takes the button's clicks.
		RectTransform feeRT = UI("Entrance Fee", p, 150, 120, 60, 40);
		feeRT.gameObject.AddComponent<Text>();
		EntranceFee fee = feeRT.gameObject.AddComponent<EntranceFee>();
		fee.payToUseButton = quick;
		fee.cover = Cover("Quick Match Cover", feeRT, quick, fee.OnClick, fee.OnPointerDown, fee.OnPointerUp).gameObject;

		Flash noCoins = FlashMessage("No Coins", p, "Not enough coins!", 0, 180);
		Flash soon = FlashMessage("Coming Soon", p, "Coming soon!", 0, 180);
		SoonButton("Tournaments", p, soon, -250, -100);
		SoonButton("Friends", p, soon, 250, -100);

		Button ad = Btn("MG Ad", p, null, null, -380, -200, 200, 160);
		MGAdButton mg = ad.gameObject.AddComponent<MGAdButton>();
		Set(mg, "AdvertTexture", ad.GetComponent<Image>());
		ad.onClick.AddListener(mg.AdClicked);
		VideoAd video = UI("Video Ad", p, 380, -200, 200, 60).gameObject.AddComponent<VideoAd>();
		video.myButton = Btn("Watch Video", video.transform, "Watch a video", video.OnClick, 0, 0).gameObject;

		TopBar bar = UI("Top Bar", cv, 0, 290, 1024, 60).gameObject.AddComponent<TopBar>();
		bar.buttons = new GameObject[] {
			Btn("More Games", bar.transform, "More Games", mmi.MoreGames, -380, 0, 200, 50).gameObject,
			Btn("More Apps", bar.transform, "More Apps", mmi.MoreApps, 380, 0, 200, 50).gameObject };

		MenuParticles mpart = UI("Menu Particles", p, 0, 0, 1024, 640).gameObject.AddComponent<MenuParticles>();
		mpart.myParticles = Img("Particles", mpart.transform, 0, 0, 1024, 640).gameObject;
		mpart.myBackground = Img("Background", mpart.transform, 0, 0, 1024, 640).gameObject;

		GameObject mascot = Img("Mascot", p, 380, 150, 128, 128).gameObject;
		mascot.AddComponent<Animator>();
		mascot.AddComponent<AnimationHelper>();

		PlatformUI plat = UI("Platform UI", p, 0, -250, 400, 30).gameObject.AddComponent<PlatformUI>();
		plat.MobileUI = Label("Mobile UI", plat.transform, "Touch version", 0, 0).gameObject;
		plat.WebUI = Label("Web UI", plat.transform, "Web version", 0, 0).gameObject;
		GUIAspect ga = UI("GUI Aspect", p, 0, -220, 400, 30).gameObject.AddComponent<GUIAspect>();
		ga._4x3 = Label("4x3", ga.transform, "Layout 4:3", 0, 0).gameObject;
		ga._3x2 = Label("3x2", ga.transform, "Layout 3:2", 0, 0).gameObject;
		ga._16x9 = Label("16x9", ga.transform, "Layout 16:9", 0, 0).gameObject;
		return p;
	}

	static Flash FlashMessage(string name, Transform parent, string text, float x, float y)
	{
		Flash f = UI(name, parent, x, y, 400, 60).gameObject.AddComponent<Flash>();
		FOGAnimation a = Label(name + " Message", f.transform, text, 0, 0).gameObject.AddComponent<FOGAnimation>();
		a.AnimationType = FOGAnimation.AnimationTransform.Scale;
		a.useEditorTransform = false;
		a.From = new Vector3(0, 0, 1);
		a.To = Vector3.one;
		a.PlayOnEnable = true;
		a.animationTime = 0.3f;
		a.singleCycleInterval = 2f;
		a.notifyOnClose = f.gameObject;
		f.flashes = new FOGAnimation[] { a };
		return f;
	}

	static void SoonButton(string name, Transform parent, Flash message, float x, float y)
	{
		Button b = Btn(name, parent, name, null, x, y);
		ComingSoon cs = UI(name + " Soon", parent, x, y, 220, 56).gameObject.AddComponent<ComingSoon>();
		cs.comingSoonButton = b;
		cs.comingSoonMessage = message;
		cs.cover = Cover(name + " Cover", cs.transform, b, cs.OnClick, cs.OnPointerDown, cs.OnPointerUp).gameObject;
	}

	static RectTransform Lobby(RectTransform cv, MainMenuInterfaceManager mmi)
	{
		RectTransform p = Panel("Waiting Lobby", cv, 1024, 0, false);
		LobbyPanel lp = p.gameObject.AddComponent<LobbyPanel>();
		lp.menuManager = mmi;

		RectTransform wait = Panel("Waiting Room", p, 0, 0);
		lp.waitingRoom = wait.gameObject;
		Label("Looking", wait, "Looking for an opponent...", 0, 100);
		Label("Timer", wait, string.Empty, 0, 40);
		lp.loadingRing = Img("Loading Ring", wait, 0, -40, 80, 80);
		Btn("Back", wait, "Back", lp.BackToMenu, 0, -200);

		RectTransform vs = Panel("Versus Room", p, 0, 0, false);
		lp.versusRoom = vs.gameObject;
		lp.blueBox = UI("Blue Box", vs, -700, 60, 300, 200);
		lp.blueName = Label("Blue Name", lp.blueBox, string.Empty, 0, 40);
		lp.blueStats = Label("Blue Level", lp.blueBox, string.Empty, 0, -20);
		lp.redBox = UI("Red Box", vs, 700, 60, 300, 200);
		lp.redName = Label("Red Name", lp.redBox, string.Empty, 0, 40);
		lp.redStats = Label("Red Level", lp.redBox, string.Empty, 0, -20);
		lp.blueBoxTarget = new Vector2(-250, 60);
		lp.redBoxTarget = new Vector2(250, 60);
		Label("Versus", vs, "VS", 0, 60, 100);
		lp.prizeText = Label("Prize", vs, string.Empty, 0, -60);
		lp.acceptButton = Btn("Accept", vs, "Accept", lp.AcceptFight, 0, -130);
		lp.challengeAcceptedText = Label("Challenge Text", vs, string.Empty, 0, -190);
		lp.Timer = Countdown("Countdown", vs, p.gameObject, "StartGame", 3f);
		Btn("Back", vs, "Back", lp.BackToMenu, -380, -260, 160);
		return p;
	}

	static RectTransform Stats(RectTransform cv, MainMenuInterfaceManager mmi)
	{
		RectTransform p = Panel("Stats", cv, 1024, 0, false);
		Label("Player Name", p, string.Empty, -100, 240);
		mmi.nameField = Field("NameField", p, -100, 190, false);
		Btn("Rename", p, "Rename", mmi.NameChange, 250, 240, 160);

		OptionsScreen os = p.gameObject.AddComponent<OptionsScreen>();
		string[] names = { "Level", "XP", "Games", "Wins", "Losses", "Streak", "Coins" };
		Text[] t = new Text[names.Length];
		for (int i = 0; i < names.Length; i++)
			t[i] = Label(names[i], p, string.Empty, 0, 130 - 40 * i, 200);
		os.Level = t[0]; os.XP = t[1]; os.Plays = t[2]; os.Wins = t[3]; os.Losses = t[4]; os.Streak = t[5]; os.Coins = t[6];
		os.QualitySlider = Sld("Quality", p, 0, 5, 2, true, 0, -170);
		os.VolumeSlider = Sld("Volume", p, 0, 1, 1, false, 0, -215);
		os.QualitySlider.onValueChanged.AddListener(v => os.OnQualityChange());
		os.VolumeSlider.onValueChanged.AddListener(v => os.OnVolumeChange());
		Btn("Back", p, "Back", mmi.SwitchToMainMenu, 0, -270, 160);
		return p;
	}

	static RectTransform GameOver(RectTransform cv, MainMenuInterfaceManager mmi)
	{
		RectTransform p = Panel("Game Over", cv, 1024, 0, false);
		GameOverScreen go = p.gameObject.AddComponent<GameOverScreen>();
		go.menuManager = mmi;
		RectTransform wait = Panel("Waiting Room", p, 0, 0, false);
		go.waitingRoom = wait.gameObject;
		go.loadingRing = Img("Loading Ring", wait, 0, 0, 80, 80);
		RectTransform vs = Panel("Versus Room", p, 0, 0);
		go.versusRoom = vs.gameObject;
		go.blueWin = Player("Blue", vs, -700, out go.blueBox, out go.blueName, out go.blueStats);
		go.redWin = Player("Red", vs, 700, out go.redBox, out go.redName, out go.redStats);
		go.blueBoxTarget = new Vector2(-250, 60);
		go.redBoxTarget = new Vector2(250, 60);
		go.prizeText = Label("Prize", vs, string.Empty, 0, -60);
		go.acceptButton = Btn("Play Again", vs, "Play Again", go.AskToPlayAgain, 0, -130);
		go.challengeAcceptedText = Label("Challenge Text", vs, string.Empty, 0, -190);
		go.Timer = Countdown("Rematch Timer", vs, p.gameObject, "BackToMenu", 30f);
		Btn("Back", vs, "Back", go.BackToMenu, -380, -260, 160);
		return p;
	}

	/// <summary>A countdown text whose Timer sends `message` to `notify` when it runs out.</summary>
	static GameObject Countdown(string name, Transform parent, GameObject notify, string message, float timeout)
	{
		Text count = Label(name, parent, string.Empty, 0, -240);
		Timer timer = count.gameObject.AddComponent<Timer>();
		timer.timerText = count;
		timer.notifyOnTimeout = notify;
		timer.messageOnTimeout = message;
		timer.timeout = timeout;
		return count.gameObject;
	}

	static OnPlayerGameOverGUI Player(string side, Transform parent, float x, out RectTransform box, out Text name, out Text level)
	{
		box = UI(side + " Box", parent, x, 60, 300, 200);
		OnPlayerGameOverGUI gui = box.gameObject.AddComponent<OnPlayerGameOverGUI>();
		gui.glow = Img(side + " Glow", box, 0, 0, 300, 200);
		gui.winnerBorder = Img(side + " Border", box, 0, 0, 300, 200);
		gui.winnerCaption = Img(side + " Winner", box, 0, 90, 200, 40);
		markers.Add(gui.winnerCaption.gameObject);
		name = Label(side + " Name", box, string.Empty, 0, 40);
		level = Label(side + " Level", box, string.Empty, 0, -20);
		gui.levelText = level;
		return gui;
	}

	static RectTransform InGame(RectTransform cv, RectTransform waitingLobby)
	{
		RectTransform p = Panel("In Game", cv, 0, 0, false);
		InGameScreen igs = p.gameObject.AddComponent<InGameScreen>();

		RectTransform prof = Panel("Profiles", p, 0, 400, true, 1024, 120);
		igs.ProfilesAndMessaging = prof;
		igs.ProfilesAndMessaging1 = new Vector2(0, 260);
		// The profiles show the names from the versus screen.
		LobbyPanel lp = waitingLobby.GetComponent<LobbyPanel>();
		Copy(Label("Blue Player", prof, string.Empty, -350, 20, 250), lp.blueName);
		Label("My Message", prof, string.Empty, -350, -20, 250);
		Copy(Label("Red Player", prof, string.Empty, 350, 20, 250), lp.redName);
		Label("Opponent Message", prof, string.Empty, 350, -20, 250);
		igs.prize = Label("Prize", prof, string.Empty, 0, 20, 150);
		Button chat = Btn("Chat", prof, "Chat", null, 0, -30, 120, 40);
		RectTransform wallRT = Panel("Messenger Wall", prof, 0, -120, true, 400, 40);
		MessengerWall wall = wallRT.gameObject.AddComponent<MessengerWall>();
		wallRT.gameObject.AddComponent<ProfileMessenger>();
		ScrollRect scroll = wallRT.gameObject.AddComponent<ScrollRect>();
		scroll.content = UI("Messages", wallRT, 0, 0, 400, 400);
		wall.messages = new string[] { "Good luck!", "Nice shot!", "Oops!", "Well played", "Thanks!", "Hurry up!" };
		wall.messagePrefab = messagePrefab;
		wall.triggerButton = chat.gameObject;
		Set(wall, "isClosed", true);
		chat.onClick.AddListener(wall.Trigger);

		RectTransform ctl = Panel("Controls", p, 0, -400, true, 1024, 120);
		igs.Controls = ctl;
		igs.Controls1 = new Vector2(0, -260);
		Btn("Menu", ctl, "Menu", igs.OnAskForMainMenu, -430, 0, 140, 50);
		igs.cameraButton = Btn("Camera", ctl, "2D / 3D", igs.OnAskForCamera, -280, 0, 140, 50).gameObject;
		igs._3DCameraControl = Label("3D View", ctl, "3D view", -280, 45, 140).gameObject;

		Slider force = Sld("Force", ctl, 0, 1, 0, false, 60, 0);
		FOGCueForce cf = force.gameObject.AddComponent<FOGCueForce>();
		cf.slider = force;
		Set(cf, "startValue", 0f);
		FOGAnimation pulse = force.gameObject.AddComponent<FOGAnimation>();
		pulse.To = new Vector3(1.1f, 1.1f, 1);
		Set(cf, "myAnimation", pulse);
		force.onValueChanged.AddListener(v => cf.MoveForceSlider());

		RectTransform spin = UI("Spin", ctl, 300, 0, 120, 120);
		spin.gameObject.AddComponent<Image>();
		FOGCircularSlider cs = spin.gameObject.AddComponent<FOGCircularSlider>();
		Set(cs, "touch", Img("Knob", spin, 0, 0, 30, 30).GetComponent<RectTransform>());
		cs.turnBased = true;
		Image spinBall = Img("Spin Ball", ctl, 440, 0, 80, 80);
		FOGBallPivotController pivot = Img("Spin Dot", spinBall.transform, 0, 0, 12, 12).gameObject.AddComponent<FOGBallPivotController>();
		Set(pivot, "circularSlider", cs);

		igs.AreYouSure = Panel("Are You Sure", p, 0, 0, true, 500, 260);
		Label("Question", igs.AreYouSure, "Leave the match? It counts as a loss.", 0, 70, 460);
		Btn("Leave", igs.AreYouSure, "Main Menu", igs.OnExitToMainMenu, -160, -40, 150);
		Btn("New Match", igs.AreYouSure, "New Match", igs.OnExitToLobby, 0, -40, 150);
		Btn("Stay", igs.AreYouSure, "Back to Game", igs.OnBackToGame, 160, -40, 150);

		igs.WaitingForGame = Panel("Waiting For Game", p, 0, 0, true, 400, 80);
		Label("Waiting Text", igs.WaitingForGame, "Waiting for the game to start...", 0, 0);
		igs.PracticeModeOverlay = Panel("Practice Mode", p, 0, 200, false, 300, 40);
		Label("Practice Text", igs.PracticeModeOverlay, "Practice", 0, 0, 300);
		RectTransform fin = Panel("Practice Finished", p, 0, 0, false, 500, 240);
		igs.PracticeFinishPopup = fin.gameObject;
		Label("Finished Text", fin, "Table cleared! Well done.", 0, 60);
		Btn("Resume", fin, "Play On", igs.OnPracticeResume, -120, -40, 180);
		Btn("Leave Practice", fin, "Main Menu", igs.OnExitToMainMenu, 120, -40, 180);

		Tutorial tut = Label("Tutorial", p, string.Empty, 0, 170, 700).gameObject.AddComponent<Tutorial>();
		tut.label = tut.GetComponent<Text>();
		tut.tutorialWeb = new string[] { "Move the mouse to aim", "Hold the mouse button and pull back for power",
			"Release to shoot", "Drag the spin control to put spin on the cue ball" };
		tut.tutorialMobile = new string[] { "Touch the table to aim", "Pull the force slider and let go to shoot",
			"Drag the spin control to put spin on the cue ball" };
		return p;
	}

	static void Copy(Text to, Text from)
	{
		TextCopy copy = to.gameObject.AddComponent<TextCopy>();
		copy.from = from;
		copy.to = to;
	}

	static GameObject FirstPlay(RectTransform cv)
	{
		RectTransform p = Panel("First Play", cv, 0, 0, false, 600, 320);
		FirstPlayEver fpe = p.gameObject.AddComponent<FirstPlayEver>();
		Label("Welcome", p, "Welcome! What is your name?", 0, 110, 500);
		fpe.currentName = Label("First Name", p, string.Empty, 0, 50);
		fpe.nameField = Field("NameField", p, 0, 50, false);
		Btn("OK", p, "OK", fpe.NameSet, -100, -60, 160);
		fpe.Close = Btn("Close", p, "Play", () => p.gameObject.SetActive(false), 100, -60, 160).gameObject;
		return p.gameObject;
	}
}
