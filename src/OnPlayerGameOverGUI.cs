/*
 * Drives the game-over panel. OnWin shows or hides the three winner images, and OnLevelUp
 * increments the level number and adds cyclical scale and colour animations to its text.
 * OnFOGAnimationClose removes those animations again, and Update keeps the level text active every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnPlayerGameOverGUI : MonoBehaviour 
{
	public Image glow;
	public Image winnerCaption;
	public Image winnerBorder;

	public Text levelText;

	public bool levelUp;
	public bool win;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		levelText.gameObject.SetActive(true);
	}

	public void OnLevelUp()
	{
		int newLevel = 0;
		// If the text is not a whole number, TryParse leaves 0, so the label becomes 1.
		int.TryParse(levelText.text, out newLevel);
		levelText.text = (newLevel + 1).ToString();

		//Scale
		FOGAnimation ScaleLevelText = levelText.gameObject.AddComponent<FOGAnimation>();
		ScaleLevelText.PlayOnEnable = true;
		ScaleLevelText.useEditorTransform = false;
		ScaleLevelText.From = Vector3.one;
		ScaleLevelText.AnimationType = FOGAnimation.AnimationTransform.Scale;
		ScaleLevelText.cyclical = true;
		// Cycles the text between normal size and 1.5 times normal size, and points notifyOnClose
		// back at this object.
		ScaleLevelText.To = Vector3.one * 1.5f;
		ScaleLevelText.singleCycleInterval = 3.5f;
		ScaleLevelText.notifyOnClose = gameObject;
		

		//Colour
		FOGAnimation ColorLevelText = levelText.gameObject.AddComponent <FOGAnimation>();
		ColorLevelText.PlayOnEnable = true;
		ColorLevelText.useEditorTransform = false;
		ColorLevelText.From = new Vector3 (0.521568627f, .133333334f, .101960786f);
		ColorLevelText.AnimationType = FOGAnimation.AnimationTransform.Colour;
		ColorLevelText.To = new Vector3(1f,.835294139f, .215686277f);
		ColorLevelText.cyclical = true;

		FindObjectOfType<MainMenuInterfaceManager>().PlaySoundXOR(MainMenuInterfaceManager.SFX.LevelUp);

	}

	public void OnFOGAnimationClose()
	{
		try
		{
			// Removes every FOGAnimation on the level text, both of those added by OnLevelUp
			// included; any exception is swallowed, so the text is still reactivated.
			FOGAnimation[] myComponents = levelText.gameObject.GetComponents<FOGAnimation>();
			foreach (FOGAnimation comp in myComponents)
			{
				Destroy(comp);
			}
		}
		catch{}

		levelText.gameObject.SetActive(true);


	}

	public void OnWin(bool winner)
	{
		glow.enabled = winner;
		winnerCaption.enabled = winner;
		winnerBorder.enabled = winner;
	}

}
