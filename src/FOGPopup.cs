/*
 * Shows a message in the popup panel, setting its audio clip to the given sound or, if none is
 * given, to the main menu's Chat clip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FOGPopup : MonoBehaviour {

	public Text text;
  public GameObject popup;
	public AudioSource audio;

	void Start () {
	}
	
	void Update () {
			
	}

	public void Popup(string message, AudioClip sound = null) {
		audio.clip = sound ? sound : FindObjectOfType<MainMenuInterfaceManager>().Chat;
		print("Popup: " + message);
		text.text = message;
    popup.SetActive(true);
	}
}
