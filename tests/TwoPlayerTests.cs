// Two players against one relay: player one is the in-process host (creates the room: blue,
// first turn), player two is the host program in its own process.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Plays online matches between the in-process player and a second player in another process. The
/// second player is reached through a Peer that takes text commands through Send and collects its
/// output in Out. Match brings both players into one accepted game, and Played wraps that in
/// H.Online and disposes the peer when the test body ends. Each test acts on one side, then polls
/// with H.Until, passing the peer, until the other side's output shows the result.
/// </summary>
public class TwoPlayerTests
{
	/// <summary>The second player connects, both quick-match into one room, accept and start the game.</summary>
	static Peer Match(int port, bool check)
	{
		// The local player waits until the peer has joined the lobby before doing anything.
		Peer bob = new Peer(port, "Bob");
		Assert.True(H.Until(() => bob.Has("Lobby Joined"), bob));
		H.Do("click Quick Match");
		// The local player must be in a room before the peer clicks, so the local side creates the
		// room and the peer joins it.
		Assert.True(H.Until(() => H.MM.inRoom, bob));
		bob.Send("click Quick Match");
		Assert.True(H.Until(() => H.MM.opponentPlayerDataReceived && bob.Has("Received opponent stats"), bob));
		if (check)
		{
			string s = H.Do("wait 0.1", "show");
			foreach (string t in new[] { "Blue Name: Alice", "Red Name: Bob", "Red Level: 1", "Prize: 20" }) Assert.Contains(t, s);
			bob.Send("show");
			Assert.True(H.Until(() => bob.Has("Blue Name: Alice") && bob.Has("Red Name: Bob"), bob));
		}
		H.Do("click Accept");
		bob.Send("click Accept");
		// Both sides must accept. The room creator gets the first turn, and the peer logs the
		// opponent's turn.
		Assert.True(H.Until(() => H.Log.Contains("Both ready, my turn") && bob.Has("Both ready, opponent's turn"), bob));
		return bob;
	}

	/// <summary>Runs a test on a started match; the second player and the relay are stopped after.</summary>
	static void Played(System.Action<RelayServer, Peer> test, bool check = false, System.Action prefs = null)
	{
		H.Online((relay, port) =>
		{
			using (Peer bob = Match(port, check)) test(relay, bob);
		}, prefs);
	}

	static string CueBall(string show)
	{
		// Returns the text from the marker up to, but not including, the closing bracket. Without
		// the marker, IndexOf gives -1 and Substring throws, so callers wait for the marker first.
		int i = show.IndexOf("Cue ball: (");
		return show.Substring(i, show.IndexOf(')', i) - i);
	}

	[Fact]
	public void QuickMatchBothEnterOneGameAndTheFoulReachesTheOtherSide()
	{
		Played((relay, bob) =>
		{
			// 490 shows that the entry fee of 10 was taken on starting.
			Assert.Equal(490, PlayerStats.coins);
			// The room's table colour indexes the skins array, and the peer must log the same
			// value.
			int colour = (int)PhotonNetwork.room.customProperties["Table Colour"];
			Assert.Same(FOGGame.me.tableSkins[colour], FOGGame.me.skinnableComponents[0].material);
			Assert.True(bob.Has("(String)Table Colour=(Int32)" + colour));
			H.Ball(0).Place(new Vector3(17, 0, 7));
			H.Shoot(new Vector3(20, 0, 10), 1.5f);
			Assert.True(H.Until(() => bob.Has("Opponent shot outcome received") && bob.Has("My turn"), bob));
			Assert.Contains("Alice potted 0, foul: potted the cue ball, turn passes", H.Log);
			Assert.False(ServerController.serverController.isMyQueue);
			string mine = CueBall(H.Show());
			bob.Send("show");
			// Waiting for a cue-ball line after the last "My turn" ensures the peer's show is
			// taken after the foul arrived.
			Assert.True(H.Until(() => bob.Out.LastIndexOf("Cue ball: (") > bob.Out.LastIndexOf("My turn"), bob));
			string theirs = bob.Out.Substring(bob.Out.LastIndexOf("My turn"));
			Assert.Equal(mine, CueBall(theirs));
			Assert.Contains("Popup Text: Alice potted the cue ball", theirs);
			Assert.Contains("(Hand shown)", theirs);
		}, check: true);
	}

	[Fact]
	public void ChatShowsBySendersProfileOnBothSides()
	{
		Played((relay, bob) =>
		{
			Assert.True(H.ByProfile(H.Do("click Chat", "wait 1", "click Nice shot!", "show"), "Alice", "Nice shot!"));
			bob.Send("click Chat");
			bob.Send("wait 1");
			bob.Send("click Good luck!");
			bob.Send("show");
			Assert.True(H.Until(() => H.ByProfile(bob.Out, "Bob", "Good luck!"), bob));
			Assert.True(H.ByProfile(bob.Out, "Alice", "Nice shot!"));
			Assert.True(H.Until(() => H.ByProfile(H.Show(), "Bob", "Good luck!"), bob));
		});
	}

	[Fact]
	public void OpponentLeavingMidGameWinsThenBackToMenu()
	{
		Played((relay, bob) =>
		{
			bob.Send("quit");
			Assert.True(H.Until(() => H.Find<GameOverScreen>() != null));
			Assert.Contains("Challenge Text: Opponent has left the room.", H.Do("wait 0.5", "show"));
			Assert.Equal(1, PlayerStats.numberOfWins);
			// The leaver's win here adds 20 to the 490 left after the fee.
			Assert.Equal(510, PlayerStats.coins);
			H.Do("wait 4");
			Assert.Null(H.Find<GameOverScreen>());
			Assert.Contains("== Main Menu", H.Show());
		});
	}

	[Fact]
	public void OwnConnectionDropGoesBackToMenu()
	{
		Played((relay, bob) =>
		{
			// Stopping the relay cuts this player's own connection, which must count as a loss.
			relay.Stop();
			Assert.True(H.Until(() => H.Log.Contains("Connection lost!")));
			H.Do("wait 3");
			Assert.False(H.MM.inGame);
			Assert.Contains("== Main Menu", H.Show());
			Assert.Equal(1, PlayerStats.numberOfLosses);
		});
	}

	[Fact]
	public void GameOverLevelUpRematchAndMatchDataReachTheOtherSide()
	{
		Played((relay, bob) =>
		{
			H.PotLastBall();
			Assert.True(H.Until(() => H.Find<GameOverScreen>() != null && bob.Has("Game over, winner: opponent"), bob));
			Assert.Equal(2, PlayerStats.level);
			bob.Send("wait 0.5");
			bob.Send("show");
			Assert.True(H.Until(() => bob.Has("Blue Level: 2") && bob.Has("Bob, level 1, 490 coins"), bob));
			// Both outputs are marked so the next searches ignore the first game's "Both ready".
			int mark = H.Log.Length, bobMark = bob.Out.Length;
			H.Do("click Play Again");
			bob.Send("click Play Again");
			Assert.True(H.Until(() => H.Log.IndexOf("Both ready", mark) > 0 && bob.Out.IndexOf("Both ready", bobMark) > 0, bob));
			// The first turn swaps sides on the rematch.
			Assert.Contains("Both ready, opponent's turn", H.Log.Substring(mark));
			Assert.Contains("Both ready, my turn", bob.Out.Substring(bobMark));
			H.MM.PlayerLevelLoaded();
			// Two entries arrive out of index order with a header of 2. The peer must report that
			// it loaded the spectator level and began ordering the data.
			H.MM.InitialiseBattleDataTransfer(new List<Hashtable> { new Hashtable { { "ObjectIndex", 1 } },
				new Hashtable { { "ObjectIndex", 0 } } }, new Hashtable { { "Hit", 1 } }, 2);
			Assert.True(H.Until(() => bob.Has("Spectator Level Loaded") && bob.Has("Beginning to organise battle data"), bob));
		}, prefs: () => PlayerStats.xp = 90);
	}
}
