using UnityEngine;

public class TopBar : MonoBehaviour 
{

	public GameObject[] buttons;

	MainMenuInterfaceManager menuManager;

	// Use this for initialization
	void Start ()
	{
		menuManager = FindObjectOfType<MainMenuInterfaceManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		foreach(GameObject go in buttons)
		{
			go.SetActive((menuManager.menuMode != MenuMode.InGameMenu));
		}
	}
}
