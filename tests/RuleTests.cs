// The rules, branches and error paths the jobs rest on, grouped by part.
using System;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Tests the game's rules by driving it through the helper H. H boots it with preset player stats,
/// sends text commands such as clicks and waits, and reads back the log, the rendered screen text
/// and static state such as PlayerStats and the ServerController singleton. Most tests use a bare
/// boot or an offline AI match. The online ones run through H.Online with a relay on a local port.
/// Sound checks search only the text after the "-- sounds" marker, so a word that also appears in
/// the visible UI text cannot satisfy them.
/// </summary>
public class RuleTests
{
	// ---- game over: prize, streak, XP to level, XP award and the level-up flag ----

	[Theory]
	[InlineData(true, 0, 2, 1, 13, 2)]     // beating a lower level: (int)(20 / 1.5)
	[InlineData(true, 240, 1, 3, 280, 5)]  // beating a higher level: 40, and 280 XP is level 5
	[InlineData(false, 0, 1, 1, 6, 1)]     // a loss earns a third of 20, truncated
	public void AwardPrizeAndXP(bool win, int xp, int myLevel, int hisLevel, int newXp, int newLevel)
	{
		// Stats are set inside the boot callback so they are in place when the game starts. A
		// starting streak of 2 lets a win show as 3 and a loss as a reset to 0.
		H.Boot(prefs: () => { PlayerStats.xp = xp; PlayerStats.currentStreak = 2; });
		ServerController sc = ServerController.serverController;
		sc.isMyQueue = win;
		sc.myLevel = myLevel;
		sc.othersLevel = hisLevel;
		sc.prize = 20;
		// The coin asserts expect 520 after a win and 500 after a loss, so here only a win adds
		// the prize of 20 to the coins.
		GameOverScreen.AwardPrize();
		GameOverScreen.AwardXP();
		Assert.Equal(win ? 520 : 500, PlayerStats.coins);
		Assert.Equal(win ? 1 : 0, PlayerStats.numberOfWins);
		Assert.Equal(win ? 0 : 1, PlayerStats.numberOfLosses);
		Assert.Equal(win ? 3 : 0, PlayerStats.currentStreak);
		Assert.Equal(newXp, PlayerStats.xp);
		Assert.Equal(newLevel, PlayerStats.level);
		// The flag must match whether the level rose. In the first row it stays at 2 (false), in
		// the second it goes from 1 to 5 (true), and in the third it stays at 1 (false).
		Assert.Equal(newLevel > myLevel, GameOverScreen.levelUp);
	}

	[Fact]
	public void LevelUpIsShownOnTheGameOverScreen()
	{
		// Starting at 90 XP, a single win is enough to reach level 2, which the test asserts.
		H.AIMatch(prefs: () => PlayerStats.xp = 90);
		H.PotLastBall();
		Assert.True(H.Until(() => H.Find<GameOverScreen>() != null));
		string s = H.Do("wait 0.2", "show");
		Assert.Equal(2, PlayerStats.level);
		Assert.Contains("Red Level: 2", s);   // mine, up from 1
		Assert.Contains("Blue Level: 2", s);  // the AI's, unchanged
		Assert.Contains("LevelUp", s.Substring(s.IndexOf("-- sounds")));
		Color level = H.Find<GameOverScreen>().redWin.levelText.color;
		// The colour is sampled 0.2 s into its animation, so the check accepts any in-between
		// colour rather than one exact value.
		Assert.True(level.g > 0.2f && level.b < 0.3f);  // on its way from dark red to gold
	}

	[Theory]
	[InlineData(false)]  // round 1: the red side starts; against the AI offline this player is red
	[InlineData(true)]   // round 2: the blue side starts
	public void RematchFirstTurnAlternatesByRound(bool secondRematch)
	{
		H.AIMatch();
		// Setting the round before the game ends makes the coming rematch the second round.
		if (secondRematch) H.MM.round = 1;
		H.PotLastBall();
		Assert.True(H.Until(() => H.Find<GameOverScreen>() != null));
		// The log length is taken before the rematch, so the search below skips the "Both ready"
		// line from the first start.
		int mark = H.Log.Length;
		H.Do("click Play Again");
		Assert.True(H.Until(() => H.Log.IndexOf("Both ready", mark) > 0));
		string last = H.Log.Substring(H.Log.IndexOf("Both ready", mark));
		Assert.StartsWith(secondRematch ? "Both ready, opponent's turn" : "Both ready, my turn", last);
		H.Do("wait 3");
		Assert.Null(H.Find<GameOverScreen>());  // a Play Again at once still takes the game-over screen away
	}

	// ---- entry fee and names ----

	[Fact]
	public void FeeRoundsUpAndTooFewCoinsFlashes()
	{
		H.Boot(prefs: () => PlayerStats.coins = 12);
		// With a defeat prize of 25 the screen shows a fee of 13. The 12 coins fall short, so the
		// button is disabled. A click on it still flashes the message and plays the sound, but it
		// opens no lobby and takes no coins.
		H.MM.defeatPrize = 25;
		string s = H.Do("wait 0.1", "show");
		Assert.Contains("Entrance Fee: 13", s);
		Assert.Contains("[Quick Match] disabled", s);
		s = H.Do("click Quick Match", "wait 0.5", "show");
		Assert.Contains("No Coins Message: Not enough coins!", s);
		Assert.Contains("NoCoins", s.Substring(s.IndexOf("-- sounds")));
		Assert.DoesNotContain("== Waiting Lobby", s);
		Assert.Equal(12, PlayerStats.coins);
	}

	[Theory]
	[InlineData("Alice", "kept")]
	[InlineData("", "new")]           // an empty name gets a normal one first
	public void SwearFilter(string name, string expect)
	{
		// A harmless name must come back unchanged. An empty one must be replaced by an entry from
		// NewNames.
		string got = BannedWords.checkSwearing(name);
		if (expect == "kept") Assert.Equal(name, got);
		else Assert.Contains(got, expect == "nice" ? BannedWords.NiceNames : BannedWords.NewNames);
	}

	// ---- lobby: the AI opponent ----

	[Fact]
	public void AIOpponentLevelNearThePlayers()
	{
		H.Boot(prefs: () => PlayerStats.level = 5);
		// A fixed seed makes the random AI skill come out as 3 on every run.
		UnityEngine.Random.InitState(3);
		string s = H.Do("click Quick Match", "wait 1", "show");
		Assert.Equal(3, H.MM.AISkill);
		Assert.Equal(6, ServerController.serverController.othersLevel);  // skill 3: one level above the player
		Assert.Contains("Blue Level: 6", s);
		Assert.StartsWith("Difficulty: 5", H.MM.shortOpponentStats);
	}

	[Fact]
	public void QuickMatchWaitsForTheServerThenConnects()
	{
		// Binding to port 0 gets a free port from the OS. Stopping the listener at once leaves a
		// port with nothing on it, so the first connection attempt fails.
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		H.Boot(server: "127.0.0.1:" + port);
		Assert.True(H.Until(() => H.Log.Contains("Failed To Connect To Photon")));
		string s = H.Do("wait 2", "show");
		Assert.Contains("[Quick Match] \"Connecting to live server", s);
		// The button stays disabled while the client keeps retrying.
		Assert.False(H.Find<MainMenuPanel>().quickMatchButton.interactable);
		RelayServer relay = new RelayServer();
		try
		{
			// The relay is started on the same port, so the retrying client must reach the lobby
			// by itself. The finally block stops the relay even when an assert fails.
			relay.Start(port);
			Assert.True(H.Until(() => PhotonNetwork.insideLobby));
			Assert.Contains("[Quick Match] enabled", H.Do("wait 0.1", "show"));
		}
		finally { relay.Stop(); }
	}

	[Fact]
	public void LeaveAndJoinRandomLooksForANewMatch()
	{
		H.Online((relay, port) =>
		{
			H.Do("wait 0.2", "click Quick Match");
			Assert.True(H.Until(() => H.MM.inRoom));
			// Both waits are needed: the player must first leave the room and then end up in a
			// room again.
			H.MM.LeaveAndJoinRandom();
			Assert.True(H.Until(() => !H.MM.inRoom));
			Assert.True(H.Until(() => H.MM.inRoom));
		});
	}

	// ---- play: turns, fouls, the last ball, touch and spin ----

	[Fact]
	public void PottingKeepsTheTurn()
	{
		H.AIMatch();
		H.Ball(1).Place(new Vector3(18.5f, 0, 8.5f));
		// The cue ball is placed so that a shot toward ball 1 pots it.
		H.Ball(0).Place(new Vector3(14.5f, 0, 4.5f));
		H.Shoot(new Vector3(18.5f, 0, 8.5f), 2f);
		Assert.True(H.Until(() => H.Log.Contains("Alice potted")));
		Assert.Contains("Alice potted 1, plays again", H.Log);
		Assert.True(ServerController.serverController.isMyQueue);
		Assert.True(H.MM.inGame);
	}

	[Theory]
	[InlineData("pocket", "Alice potted the cue ball")]
	[InlineData("off table", "Alice caused a ball to fly off the table")]
	public void FoulPassesTheTurnWithBallInHand(string how, string text)
	{
		H.AIMatch();
		if (how == "pocket")
		{
			H.Ball(0).Place(new Vector3(17, 0, 7));
			H.Shoot(new Vector3(20, 0, 10), 1.5f);
		}
		else
		{
			H.Shoot(new Vector3(-16, 0, 0), 1f);
			// The shot is taken first, then ball 5 is lifted off the table while the balls move,
			// which produces the off-table foul.
			H.Ball(5).transform.position = new Vector3(0, 0.5f, 30);
		}
		Assert.True(H.Until(() => H.Log.Contains("Opponent's turn")));
		string s = H.Show();
		Assert.Contains("Popup Text: " + text, s);
		Assert.Contains("Foul", s.Substring(s.IndexOf("-- sounds")));
		Assert.True(H.MM.gameManager.setMoveInTable);
		Assert.False(ServerController.serverController.isMyQueue);
		// After a pocketed cue ball, the ball is put back at this fixed spot.
		if (how == "pocket") Assert.Equal(new Vector3(-10, 0.5f, 0), H.Ball(0).transform.position);
	}

	[Fact]
	public void AIPottingTheLastBallWins()
	{
		H.AIMatch();
		H.PotAllBut(1);
		H.Ball(1).Place(new Vector3(19, 0, 9));
		H.Ball(0).Place(new Vector3(15, 0, 5));
		// From the cue ball at (15, 5), the weak shot is aimed toward (13, 3), away from the last
		// ball at (19, 9). So the turn passes and the AI is left to pot it.
		H.Shoot(new Vector3(13, 0, 3), 0.3f);
		Assert.True(H.Until(() => H.Find<GameOverScreen>() != null));
		Assert.Contains("Game over, winner: opponent", H.Log);
		Assert.Contains("(Blue Winner shown)", H.Show());
		Assert.Equal(1, PlayerStats.numberOfLosses);
		// 490 means the fee of 10 is paid and a loss returns none of it.
		Assert.Equal(490, PlayerStats.coins);
	}

	[Fact]
	public void TouchForceSliderShootsWithSpin()
	{
		// The Android platform brings up the touch controls: the spin drag and the force slider.
		H.AIMatch(platform: "Android");
		Transform dot = GameObject.Find("Spin Dot").transform;
		H.Do("mouse 736 345", "drag Spin 30 0");
		Assert.True(dot.localPosition.x > 0);
		H.Do("slide Force 0.6");
		Assert.Contains("Shot: aim (1.0, 0.0, 0.0) power 0.6 spin 0.6666", H.Log);
		// The spin dot goes back to the centre once the shot is taken.
		Assert.Equal(Vector3.zero, dot.localPosition);
		Assert.True(H.Until(() => H.Log.Contains("Alice potted")));
	}

	[Theory]
	[InlineData(10, 9f)]       // aimed at ball 1: the ghost ball stops two radii short of it
	[InlineData(-16, -19.6f)]  // nothing in the way: it stops at the cushion
	public void GhostBallMarksTheFirstContact(float aimX, float ghostX)
	{
		H.AIMatch();
		// Power 0 moves nothing, so only the aiming logic places the ghost sphere. The check
		// allows one decimal place.
		H.Shoot(new Vector3(aimX, 0, 0), 0f);
		Assert.Equal(ghostX, InGameScreen.cueController.collisionSphere.transform.position.x, 1);
	}

	[Fact]
	public void ThreeDCameraIsRememberedAndAimsToo()
	{
		H.Boot(prefs: () => PlayerStats.is3D = true);
		H.Do("click Practice", "wait 1");
		Assert.Equal("3D Camera", InGameScreen.cueController.currentCamera.name);
		H.Shoot(new Vector3(10, 0, 0), 2f);
		// The pattern allows -0.0, which can come out of the 3D camera's aim vector.
		Assert.Matches(@"Shot: aim \(1\.0, 0\.0, -?0\.0\)", H.Log);
	}

	// ---- practice and the in-game menu ----

	[Theory]
	[InlineData(true, 1, false)]    // connected: two balls left is not finished
	[InlineData(false, 0, true)]    // finished, but offline the popup is not shown
	public void PracticeCheck(bool connected, int keep, bool finished)
	{
		// Both rows run the same check, and neither one may ever show "Table cleared!".
		Action check = () =>
		{
			H.Do("click Practice", "wait 1");
			if (keep > 0) H.PotAllBut(keep); else H.PotAllBut();
			Assert.Equal(finished, FOGGame.me.PracticeCheck());
			Assert.DoesNotContain("Table cleared!", H.Do("wait 0.1", "show"));
		};
		if (connected) H.Online((relay, port) => check());
		else { H.Boot(); check(); }
	}

	[Fact]
	public void LeavingToLobbyCountsAsLossAndLooksForANewMatch()
	{
		H.AIMatch();
		// Leaving mid-game through the menu must count a loss, reset the streak and offer a new
		// match with Accept.
		H.Do("click Menu", "wait 1", "click New Match", "wait 3");
		Assert.Equal(1, PlayerStats.numberOfLosses);
		Assert.Equal(0, PlayerStats.currentStreak);
		Assert.Contains("[Accept] enabled", H.Show());
	}

	[Fact]
	public void PracticeIsFreeAndCountsNothing()
	{
		H.Boot();
		// A practice round and leaving it must not change losses, XP or coins, and must not log
		// any exception.
		H.Do("click Practice", "wait 1", "click Menu", "wait 1", "click Leave", "wait 2");
		Assert.Equal(0, PlayerStats.numberOfLosses + PlayerStats.xp);
		Assert.Equal(500, PlayerStats.coins);
		Assert.Contains("== Main Menu", H.Show());
		Assert.DoesNotContain("Exception", H.Log);
		H.Do("click Quick Match", "wait 1", "click Accept", "wait 5");
		// Only accepting a real match takes the fee of 10.
		Assert.Equal(490, PlayerStats.coins);
	}

	[Fact]
	public void GameOverWithoutRematchGoesBackToMenu()
	{
		H.AIMatch();
		H.PotLastBall();
		Assert.True(H.Until(() => H.Find<GameOverScreen>() != null));
		// 32 seconds pass with no Play Again.
		H.Do("wait 32");
		Assert.Null(H.Find<GameOverScreen>());
		Assert.Contains("== Main Menu", H.Show());
	}

	[Fact]
	public void EscapeLeavesTheStatsScreen()
	{
		H.Boot();
		H.Do("click Stats", "wait 1", "key Escape", "wait 2");
		string s = H.Show();
		Assert.Contains("== Main Menu", s);
		Assert.DoesNotContain("== Stats", s);
	}

	// ---- match data, ads ----

	[Fact]
	public void BattleDataIsOrderedByObjectIndexOnceAllArrived()
	{
		H.Boot();
		MultiplayerManager mm = H.MM;
		// A header of 3 means three battle entries are expected.
		mm.header = 3;
		// Indices 2 and 0 arrive out of order, with event data in between. Two of the three
		// entries are not enough for readiness.
		foreach (int i in new[] { 2, 0 }) mm.ReceiveBattleData(new Hashtable { { "ObjectIndex", i } });
		mm.ReceiveEventData(new Hashtable { { "Hit", 1 } });
		Assert.False(mm.spectatorDataReady);
		mm.ReceiveBattleData(new Hashtable { { "ObjectIndex", 1 } });
		Assert.True(mm.spectatorDataReady);
		// Once index 1 arrives, the timeline must hold the entries sorted by ObjectIndex.
		for (int i = 0; i < 3; i++) Assert.Equal(i, (int)mm.spectatorTimelineData[i]["ObjectIndex"]);
	}

	[Theory]
	[InlineData("More Games", "Analytics: (Pool) MoreGames | Clicked | ")]
	[InlineData("More Apps", "OpenURL: https://fog.example/more")]
	[InlineData("Branding More Games", "Branding Bar: Opening ")]
	[InlineData("Branding Logo", "OpenURL: https://fog.example/game-clone-x")]
	[InlineData("Branding Store", "OpenURL: https://store.example/pool")]
	public void LinksOpenTheirAddresses(string button, string line)
	{
		H.Boot();
		H.Do("wait 0.5", "click " + button, "wait 0.1");
		Assert.Contains(line, H.Log);
	}

	[Fact]
	public void InterstitialHooksPauseAndReport()
	{
		H.Boot();
		H.Do("wait 0.5");
		// Presenting an interstitial ad must freeze time and log an analytics event. Dismissing it
		// must restore normal speed.
		Global.OnPresentInterstitial();
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Analytics: (Pool) ExternalAds | AdShown", H.Log);
		Global.OnDismissScreenInterstitial();
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("Analytics: (Pool) ExternalAds | AdDismissed", H.Log);
	}
}
