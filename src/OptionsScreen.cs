/*
 * Connects the options sliders and statistics labels to PlayerStats. The slider callbacks apply
 * the quality level or audio volume at once and save it. LoadSettings, run on each enable,
 * restores both sliders from the saved values and fills the labels, which Update then refreshes
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreen : MonoBehaviour 
{
	public Slider QualitySlider;
	public Slider VolumeSlider;

	public Text Level;
	public Text Coins;
	public Text Plays;
	public Text Wins;
	public Text Losses;
	public Text Streak;
	public Text XP;

	public void OnQualityChange()
	{
		// The slider value is truncated to an int before use, e.g. 2.7 becomes quality level 2.
		QualitySettings.SetQualityLevel((int)QualitySlider.value);
		PlayerStats.graphics = (int)QualitySlider.value;
	}

	public void OnVolumeChange()
	{
		AudioListener.volume = VolumeSlider.value;
		PlayerStats.volume = VolumeSlider.value;
	}

	public void LoadSettings()
	{
		// Clamps the saved quality to the slider's maximum before applying it; the clamped value
		// is not written back to PlayerStats.
		QualitySlider.value = Mathf.Min(PlayerStats.graphics, QualitySlider.maxValue);
		QualitySettings.SetQualityLevel((int)QualitySlider.value);
		VolumeSlider.value =  PlayerStats.volume;
		AudioListener.volume = VolumeSlider.value;

		Level.text = "Level " + PlayerStats.level.ToString();
		XP.text = PlayerStats.xp.ToString();
		Plays.text = PlayerStats.numberOfGames.ToString();
		Losses.text = PlayerStats.numberOfLosses.ToString();
		Wins.text = PlayerStats.numberOfWins.ToString();
		Streak.text = PlayerStats.currentStreak.ToString();
		Coins.text = PlayerStats.coins.ToString();


	}

	public void OnAwake()
	{
		LoadSettings();
	}

	public void OnEnable()
	{
		LoadSettings();
	}

	// Use this for initialization
	void Start () {
	
	}

	void Update()
	{

		Level.text = "Level " + PlayerStats.level.ToString();
		XP.text = PlayerStats.xp.ToString();
		Plays.text = PlayerStats.numberOfGames.ToString();
		Losses.text = PlayerStats.numberOfLosses.ToString();
		Wins.text = PlayerStats.numberOfWins.ToString();
		Streak.text = PlayerStats.currentStreak.ToString();
		Coins.text = PlayerStats.coins.ToString();
	}
}
