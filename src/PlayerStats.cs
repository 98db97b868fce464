/*
 * Keeps player settings and statistics in PlayerPrefs through static properties, each with its own
 * key constant. Each getter returns a default when its key has never been set, and each setter
 * writes the value straight to PlayerPrefs.
 */
using UnityEngine;
using System;

public class PlayerStats : MonoBehaviour
{
	public const string PLAYER_NAME = "PLAYER_NAME";

	public const string WINS = "WINS";
	public static int numberOfWins 
	{ 
		get { return PlayerPrefs.HasKey(WINS) ? PlayerPrefs.GetInt(WINS) : 0; }
		set { PlayerPrefs.SetInt(WINS, value); }
	}


	public const string LOSSES = "LOSSES";
	public static int numberOfLosses
	{ 
		get { return PlayerPrefs.HasKey(LOSSES) ? PlayerPrefs.GetInt(LOSSES) : 0; }
		set { PlayerPrefs.SetInt(LOSSES, value); }
	}



	public const string GAMES = "GAMES";
	public static int numberOfGames 
	{ 
		get {return PlayerPrefs.HasKey(GAMES) ? PlayerPrefs.GetInt(GAMES) : 0;}
		set { PlayerPrefs.SetInt(GAMES, value); }
	}



	public const string STREAK = "STREAK";
	public static int currentStreak
	{ 
		get{ return PlayerPrefs.HasKey(STREAK) ? PlayerPrefs.GetInt(STREAK) : 0; }
		set { PlayerPrefs.SetInt(STREAK, value); }
	}
	
	public static string playerName
	{
		get { return PlayerPrefs.HasKey (PLAYER_NAME) ? PlayerPrefs.GetString(PLAYER_NAME) : string.Empty; }
		set { PlayerPrefs.SetString(PLAYER_NAME, value); }
	}

	public const string XP = "XP";
	public static int xp
	{ 
		get{ return PlayerPrefs.HasKey(XP) ? PlayerPrefs.GetInt(XP) : 0; }
		set { PlayerPrefs.SetInt(XP, value); }
	}

	public const string LEVEL = "LEVEL";
	public static int level
	{ 
		// Level starts at 1 rather than 0 when nothing is saved.
		get{ return PlayerPrefs.HasKey(LEVEL) ? PlayerPrefs.GetInt(LEVEL) : 1; }
		set { PlayerPrefs.SetInt(LEVEL, value); }
	}

	public const string COINS = "COINS";
	public const int COINS_TO_BEGIN = 500;

	public static int coins
	{ 
		// A new player counts as holding COINS_TO_BEGIN (500) coins until a value is saved.
		get{ return PlayerPrefs.HasKey(COINS) ? PlayerPrefs.GetInt(COINS) : COINS_TO_BEGIN; }
		set { PlayerPrefs.SetInt(COINS, value); }
	}

	public const string _3DON = "3DON";
	public static bool is3D
	{ 
		// Stored as an int: any non-zero value reads as true, and the setter writes 1 or 0.
		get{ return PlayerPrefs.HasKey(_3DON) ? PlayerPrefs.GetInt(_3DON) != 0 : false; }
		set { PlayerPrefs.SetInt(_3DON, value ? 1 : 0); }
	}

	public const string GFX = "GRAPHICS_QUALITY";
	public static int graphics
	{ 
		// Defaults to quality index 2; OptionsScreen clamps it to its slider range before applying
		// it.
		get{ return PlayerPrefs.HasKey(GFX) ? PlayerPrefs.GetInt(GFX) : 2; }
		set { PlayerPrefs.SetInt(GFX, value); }
	}

	public const string AUDIO = "SOUND VOLUME";
	public static float volume
	{ 
		// Defaults to full volume 1, the value OptionsScreen assigns to AudioListener.volume.
		get{ return PlayerPrefs.HasKey(AUDIO) ? PlayerPrefs.GetFloat(AUDIO) : 1; }
		set { PlayerPrefs.SetFloat(AUDIO, value); }
	}

	public const string LAST_LOGIN = "LAST LOGIN";
	public static string lastLogin
	{ 
		// When nothing is saved, returns today's date as text in the current culture's format, so
		// the default changes from day to day.
		get{ return PlayerPrefs.HasKey(LAST_LOGIN) ? PlayerPrefs.GetString(LAST_LOGIN) : DateTime.Today.ToString(); }
		set { PlayerPrefs.SetString(LAST_LOGIN, value); }
	}


}
