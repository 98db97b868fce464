/*
 * Screens player names by lowercasing each name and replacing it with a random NiceNames entry
 * when any banned entry appears inside it. An empty name is first filled from NewNames. Every
 * public method calls LoadWords before it reads a list, so the static arrays are rebuilt on each
 * call and callers need no setup step. GetPoolName serves a separate list and does no screening.
 */
using UnityEngine;

public class BannedWords : MonoBehaviour {

	public static string[] BannedList;
	public static string[] NiceNames;
	public static string[] NewNames;
	public static string[] butcherWords;
	public static string[] PoolNames;
	

	/// <summary>
	/// Assigns fresh arrays to the static lists on every call, so any change made to them elsewhere
	/// is overwritten on the next lookup.
	/// </summary>
	public static void LoadWords()
	{
		
		BannedList = new string[] {"cock", "fuck", "twat", "dick", "shit", "arse", "fag", "cunt", "prat", "prick", "nigger", "nigga", "bastard", "pussy", "penis", "vagina", "piss", "slut", "slag", "lesbian", "dyke", "dike" , "gay", "homo", "slant" , "whore", "anus", "bitch", "tits", "bollocks", "chink", "dildo", "retard", "bellend", "jizz", "kunt", "lesbo", "minge", "negro", "paki", "queef", "queer", "smeg", "testicle", "wank", "8=", "b=", "crap", "sex", "shag", "schlong", "nonce", "paedo", "saville", "p3nis", "ponce", "spunk", "anal", "fanny", "s3x", "willy", ".co", "d1ck", "semen", "secks"};

		NiceNames = new string[] {"RainbowPrincess", "Pixie Dust", "Buttercup", "Tulip", "Sparkle Sparkle", "Fairy Princess", "Potty Mouth", "Unicorn", "It's So Fluffy!", "OMG, Shoes!", "Tinkle Fairy", "Bluebell", "Daisy", "I <3 FOG", "Rose Petal", "Alreet Pet", "Candyfloss", "Pumpkin", "Cupcake", "Sunshine", "I'm so Lovely", "Cuddles", "Sweary Mary", "Peaches", "Sweetie", "Baby Boo", "Cookie Monster", "Cutesy Pie", "Princess", "Clueless", "Spanners!", "Bubbles", "Little Miss Sparkles", "Sugarplum", "Boo-boo", "Buttercup", "Cananova", "Champ", "Dumpling", "Peanut Butter", "Schnookums", "Stinker", "Tarzan", "Tiger", "Munchkin", "Minion", "Bambi", "Cookie"};

		NewNames = new string[] { "Philip Pirrin", "Miss Havisham", "Rufus", "Hamilton Fitzwilliam", "Declan", "Carlton", "Ruben", "Seraphina", "Edwina", "Hyacinth", "Matilde", "Henry", "Oliver", "Felix", "William", "Elizabeth", "Nile Adams", "Geoffrey", "Aurora", "Delilah", "Vivian", "Holden", "Herbert", "Simeon", "Cecil", "Theadore", "Timothy", "Kenneth", "Larry", "Jim", "Bill", "Robert", "Sherlock", "Mycroft", "Edwin B. Masterson V", "Harvey Miller", "Joe Anthony", "Roy McAvoy", "Pat Pemberton", "Shivas Irons", "Walter Hagan", "Bobby Jones", "Kenny Lee Puckett"};

		PoolNames = new string[] {"Craig", "Rob", "Ben", "David", "Tom", "Tristan", "Pierre", "Jacques", "Jake", "Lee", "Bogdan", "Radu", "Pete", "Alberto", "Alfonso", "Jorge", "Yiannis", "Kostas", "Vasily", "Giorgos", "Vasilis", "Mike", "Misha", "Boris", "Euthyme", "Michelle", "Amber", "Abigail", "Christine", "Joan", "Hannah", "Stefan", "Ivan", "Laura", "Alex", "Marina", "Fred", "Adam", "Tracy", "Kevin", "Vera", "Nick", "Phoebe", "Joanne"};
	}

	/// <summary>
	/// Random.Range with integer arguments excludes the upper bound, so the index runs from 0 to
	/// Length minus 1 and always stays inside the array.
	/// </summary>
	public static string GetName()
	{
		LoadWords();
		return NewNames[ Random.Range(0, NewNames.Length)];
	}

	/// <summary>
	/// Returns the name unchanged when no banned entry occurs in it and a NiceNames pick otherwise.
	/// Matching is by substring on the lowercased name, so a banned entry anywhere inside a longer
	/// name, in any letter case, triggers the swap.
	/// </summary>
	public static string checkSwearing( string name )
	{
		// An empty name is filled from NewNames before the check, so empty input always produces a
		// non-empty result.
		if (name == string.Empty) name = GetName(); // get normal name 

		LoadWords();

		bool isNaughty = false;
		for (int i = 0; i < BannedList.Length; i++)
		{
			if (name.ToLower().Contains(BannedList[i]))
			{
				isNaughty = true;
			}
		}

		if (isNaughty) {
			name = randomName(); // get random name
		}


		return name;
	}

	public static string randomName(){
				LoadWords();
				return NiceNames[ Random.Range(0, NiceNames.Length)];

	}

	public static string GetPoolName()
	{
		LoadWords();
		return PoolNames[ Random.Range(0, PoolNames.Length)];
	}
}
