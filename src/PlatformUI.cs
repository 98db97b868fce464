using UnityEngine;

public class PlatformUI : MonoBehaviour {
	
	public GameObject MobileUI;  
	public GameObject WebUI; 
	// Use this for initialization
	void Start ()
	{
		MobileUI.SetActive(false);
		WebUI.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
