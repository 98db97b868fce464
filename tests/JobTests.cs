// One short test for each job in the jobs list (the two-player jobs are in TwoPlayerTests),
// run through the host's commands the way a player would.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts with H.Boot, which resets the engine and, unless keep is passed, uses a fresh
/// prefs file, so nothing carries over; keep: true reboots on the same file to test what a restart
/// preserves.
/// </summary>
public class JobTests
{
	/// <summary>
	/// With frames: 1 the preload screen is still up; a tenth of a second more takes the game to
	/// MainMenu.
	/// </summary>
	[Fact]
	public void PreloadShowsLoadingThenOpensMainMenu()
	{
		H.Boot(frames: 1);
		Assert.Contains("Loading Text: Loading...", H.Show());
		H.Do("wait 0.1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Contains("[Quick Match]", H.Show());
	}

	[Fact]
	public void FirstPlayNeedsANameThenStoresIt()
	{
		H.Boot(name: null);
		Assert.Contains("== First Play", H.Show());
		// OK with the field left empty is refused: Close stays hidden until a name is accepted.
		H.Do("type NameField", "click OK");
		Assert.DoesNotContain("[Close]", H.Show());
		H.Do("click OK", "type NameField Alice", "click OK");
		string s = H.Show();
		Assert.Contains("First Name: Alice", s);
		Assert.Contains("[Close] \"Play\" enabled", s);
		Assert.Equal("Alice", PlayerStats.playerName);
		Assert.DoesNotContain("== First Play", H.Do("click Close", "show"));
	}

	/// <summary>
	/// Day one on fresh prefs gives 500 coins and stores today as the last login; rebooting with
	/// yesterday's login adds 20 (500 + 20 = 520), and a third boot on the same day adds nothing.
	/// </summary>
	[Fact]
	public void DailyBonusOncePerDay()
	{
		H.Boot();
		H.Do("wait 1");
		Assert.Equal(500, PlayerStats.coins);
		Assert.Equal(DateTime.Today.ToString(), PlayerPrefs.GetString(PlayerStats.LAST_LOGIN));
		// The prefs hook runs before Game.Boot, so the boot sees yesterday as the last login.
		H.Boot(keep: true, prefs: () => PlayerStats.lastLogin = DateTime.Today.AddDays(-1).ToString());
		string s = H.Show();
		Assert.Contains("Popup Text: +20 coins / for playing today!", s);
		Assert.Contains("Coins", s.Substring(s.IndexOf("-- sounds")));
		Assert.Equal(520, PlayerStats.coins);
		Assert.Contains("Analytics: (Pool) Player | DailyBonus | Last registered 1 days ago", H.Log);
		H.Boot(keep: true);
		H.Do("wait 1");
		Assert.Equal(520, PlayerStats.coins);
		Assert.DoesNotContain("Popup Text", H.Show());
	}

	[Fact]
	public void RenameOnStatsScreenIsSwearFiltered()
	{
		H.Boot();
		// The filter's replacement is not fixed, so the test accepts any of BannedWords.NiceNames
		// as long as the stats screen shows it.
		H.Do("click Stats", "wait 1", "click Rename", "type NameField Big Dick", "click Rename");
		Assert.Contains(PlayerStats.playerName, BannedWords.NiceNames);
		Assert.Contains("Player Name: " + PlayerStats.playerName, H.Show());
	}

	[Fact]
	public void OptionsAndStatsSurviveARestart()
	{
		// Stats seeded before the first boot and sliders moved during it must all read back after
		// a reboot on the same file.
		H.Boot(prefs: () =>
		{
			PlayerStats.level = 3; PlayerStats.xp = 150; PlayerStats.numberOfGames = 7; PlayerStats.numberOfWins = 4;
			PlayerStats.numberOfLosses = 3; PlayerStats.currentStreak = 2; PlayerStats.coins = 321;
		});
		H.Do("click Stats", "wait 1", "slide Quality 4", "slide Volume 0.25");
		H.Boot(keep: true);
		string s = H.Do("click Stats", "wait 1", "show");
		foreach (string t in new[] { "<Quality> 4 (0..5)", "<Volume> 0.25", "Level: Level 3", "XP: 150", "Games: 7",
			"Wins: 4", "Losses: 3", "Streak: 2", "Coins: 321" })
			Assert.Contains(t, s);
		Assert.Equal(0.25f, AudioListener.volume, 3);
	}

	/// <summary>
	/// Yesterday's login makes the balance 520; the 10-coin fee waits until the game starts (520 -
	/// 10 = 510), and the extra 5 s show it is not taken twice.
	/// </summary>
	[Fact]
	public void EntryFeeTakenOnceWhenTheGameStarts()
	{
		H.Boot(prefs: () => PlayerStats.lastLogin = DateTime.Today.AddDays(-1).ToString());
		Assert.Contains("Entrance Fee: 10", H.Show());
		H.Do("click Quick Match", "wait 1");
		Assert.Equal(520, PlayerStats.coins);
		H.Do("click Accept", "wait 5");
		Assert.True(H.MM.inGame);
		Assert.Equal(510, PlayerStats.coins);
		H.Do("wait 5");
		Assert.Equal(510, PlayerStats.coins);
	}

	[Fact]
	public void NobodyThereGivesTheAIAfterTheWait()
	{
		// With the relay up and nobody else joining, the search is still running after 5 s; 20 s
		// more bring an AI named from BannedWords.PoolNames in a one-player room, shown opposite
		// Alice.
		H.Online((relay, port) =>
		{
			H.Do("wait 0.2", "click Quick Match");
			Assert.True(H.Until(() => H.MM.inRoom));
			string s = H.Do("wait 5", "show");
			Assert.Contains("Looking: Looking for an opponent...", s);
			Assert.Contains("Clock (loop)", s);
			Assert.False(H.MM.playWithAI);
			s = H.Do("wait 20", "show");
			string ai = (string)H.MM.opponentData["PLAYER_NAME"];
			Assert.Contains(ai, BannedWords.PoolNames);
			Assert.Contains("Red Name: " + ai, s);
			Assert.Contains("Blue Name: Alice", s);
			Assert.Equal(1, PhotonNetwork.room.maxPlayers);
			H.Do("click Accept", "wait 5");
			Assert.Contains("Both ready, my turn", H.Log);
		});
	}

	[Fact]
	public void ShotPassesTheTurnAndTheAIPlays()
	{
		H.AIMatch();
		Assert.Same(FOGGame.me.tableSkins[(int)PhotonNetwork.room.customProperties["Table Colour"]], FOGGame.me.skinnableComponents[0].material);
		H.Shoot(new Vector3(-16, 0, 0), 1.5f);
		H.Do("wait 5");
		Assert.Contains("Shot: aim (-1.0, 0.0, 0.0)", H.Log);
		Assert.Contains("Alice potted 0, turn passes", H.Log);
		// No ball went down, so the turn passes; Until keeps the clock running until the AI has
		// shot and handed the turn back.
		Assert.True(H.Until(() => H.Log.Contains("AI shoots") && ServerController.serverController.isMyQueue));
		Assert.Contains("== Table: your turn, balls at rest", H.Show());
	}

	[Fact]
	public void InGameMenuPauseCameraAndLeaveAsLoss()
	{
		// Escape asks before leaving and Stay cancels; P toggles Time.timeScale between 0 and 1;
		// leaving mid-match counts as a loss.
		H.AIMatch();
		Assert.Contains("Question: Leave the match?", H.Do("key Escape", "wait 1", "show"));
		Assert.DoesNotContain("Leave the match?", H.Do("click Stay", "wait 1", "show"));
		H.Do("key P");
		Assert.Equal(0f, Time.timeScale);
		H.Do("key P");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("3D View: 3D view", H.Do("click Camera", "show"));
		Assert.True(PlayerStats.is3D);
		Assert.True(ServerController.serverController.isMyQueue);
		H.Do("click Menu", "wait 1", "click Leave", "wait 2");
		Assert.Equal(1, PlayerStats.numberOfLosses);
		Assert.Equal(10, PlayerStats.xp);  // a loss: a third of 30 (level 1 against the AI at level 2)
		Assert.False(H.MM.inGame);
		Assert.Contains("== Main Menu", H.Show());
	}

	[Fact]
	public void WinningAwardsCoinsXPAndPlayAgainStartsANewGame()
	{
		// Fresh prefs give 500 coins, so 510 after the win is 500 - 10 fee + 20, and beating the
		// level-2 AI earns 30 XP.
		H.AIMatch();
		H.PotLastBall();
		Assert.True(H.Until(() => H.Find<GameOverScreen>() != null));
		string s = H.Show();
		Assert.Contains("(Red Winner shown)", s);
		Assert.Contains("Win", s.Substring(s.IndexOf("-- sounds")));
		Assert.Equal(510, PlayerStats.coins);
		Assert.Equal(1, PlayerStats.numberOfWins);
		Assert.Equal(1, PlayerStats.currentStreak);
		Assert.Equal(2, ServerController.serverController.othersLevel);
		Assert.Equal(30, PlayerStats.xp);
		// Play Again re-racks all 16 balls, cue ball included, and the coins are still 510 four
		// seconds into the new game.
		H.Do("click Play Again", "wait 4");
		Assert.True(H.MM.inGame);
		Assert.Equal(16, InGameScreen.cueController.BallsOnTable());
		Assert.Equal(510, PlayerStats.coins);
	}

	[Fact]
	public void PracticeFinishPopupThenPlayOn()
	{
		H.Online((relay, port) =>
		{
			Assert.Contains("Practice Text: Practice", H.Do("click Practice", "wait 2", "show"));
			H.PotLastBall();
			Assert.Contains("Finished Text: Table cleared!", H.Do("wait 8", "show"));
			// The Table cleared popup keeps the cue locked until Resume closes it.
			Assert.False(H.MM.canControlCue);
			Assert.DoesNotContain("Table cleared!", H.Do("click Resume", "show"));
			Assert.True(H.MM.canControlCue);
		});
	}

	/// <summary>
	/// With no device model set, the stub reads "PC" and the address ends in none; the Amazon model
	/// gives the amazon address; each click is also reported to analytics.
	/// </summary>
	[Theory]
	[InlineData(null, "none")]
	[InlineData("Amazon KFTHWI", "amazon")]
	public void AdButtonOpensItsAddressAndReportsTheClick(string device, string store)
	{
		H.Boot(device: device);
		H.Do("wait 1");
		UnityEngine.UI.Image ad = GameObject.Find("MG Ad").GetComponent<UnityEngine.UI.Image>();
		Assert.Equal(ad.sprite.texture.width, ad.sprite.rect.width);
		H.Do("click MG Ad");
		Assert.Contains("OpenURL: https://moregames.example/" + store + "/pool", H.Log);
		Assert.Contains("Analytics: (Pool) InternalAds | AdClicked | https://moregames.example/" + store + "/pool", H.Log);
	}

	[Fact]
	public void ComingSoonFlashesItsMessage()
	{
		H.Boot();
		Assert.Contains("Coming Soon Message: Coming soon!", H.Do("click Tournaments", "wait 0.5", "show"));
		Assert.DoesNotContain("Coming soon!", H.Do("wait 3", "show"));
	}

	[Fact]
	public void PushNotificationShowsAsPopup()
	{
		H.Boot();
		H.Do("wait 1");
		Assert.Contains("Popup Text: Your table is ready", H.Do("push Your table is ready", "show"));
	}

	/// <summary>
	/// The bar's 50 px turn 960x590 into 960x640 (3:2) and 1280x670 into 1280x720 (16:9), giving
	/// camera sizes 17, 15 and 13 down the rows; only the 4:3 row waits 61 s, past the screenshot
	/// taken at 60 s.
	/// </summary>
	[Theory]
	// The branding bar makes the window 50 px taller: 800x550 becomes 800x600.
	[InlineData("800x550", "4x3: Layout 4:3", 17f, 61)]  // and a screenshot after 60 s
	[InlineData("960x590", "3x2: Layout 3:2", 15f, 1)]
	[InlineData("1280x670", "16x9: Layout 16:9", 13f, 1)]
	public void LayoutAndCameraFitTheScreen(string screen, string layout, float size, int wait)
	{
		H.Boot(screen: screen);
		Assert.Contains(layout, H.Show());
		string s = H.Do("click Practice", "wait " + wait, "show");
		Assert.Equal(size, InGameScreen.cueController.currentCamera.orthographicSize, 2);
		// The count may not start with 0, so at least one GUI label must be drawn.
		Assert.Matches("-- GUI labels: [1-9][0-9]*\n", s);
		if (wait > 60) Assert.Contains("ScreenshotManager: would save MyScreenshots/Screenshot", H.Log);
	}

	[Fact]
	public void MenuMusicMatchSoundAndGameLoop()
	{
		H.Boot();
		Assert.Contains("Menu Music", H.Show());
		Assert.Contains("Match", H.Do("click Quick Match", "show"));
		string s = H.Do("wait 1", "click Accept", "wait 5", "show");
		Assert.Contains("AmbienceGame (loop)", s);
		Assert.Contains("Game Music", s);
	}

	[Fact]
	public void CountdownNameCopyTutorialAndMenuHiddenInGame()
	{
		H.Boot();
		H.Do("click Quick Match", "wait 1");
		Assert.Contains("Countdown: 3", H.Do("click Accept", "wait 0.5", "show"));
		string ai = (string)H.MM.opponentData["PLAYER_NAME"];
		// Five seconds later the game has begun: the AI's name fills the Blue Player slot, the
		// first tutorial step shows, and More Games and Particles are gone.
		string s = H.Do("wait 5", "show");
		Assert.Contains("Blue Player: " + ai, s);
		Assert.Contains("Tutorial: Move the mouse to aim", s);
		Assert.DoesNotContain("[More Games]", s);
		Assert.Null(GameObject.Find("Particles"));
		Assert.Contains("Tutorial: Hold the mouse button", H.Do("wait 6", "show"));
		// The chat message must appear in the text on the line after Alice's profile.
		Assert.True(H.ByProfile(H.Do("click Chat", "wait 1", "click Nice shot!", "show"), "Alice", "Nice shot!"));
	}
}
