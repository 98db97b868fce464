using UnityEngine;
using UnityEngine.UI;

public class MessageButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnClick()
    {
        FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.Click);
        SendMessageUpwards("SendChosenMessage", GetComponentInChildren<Text>().text);
    }
}
