/*
 * Chat beside the two profiles (on the MessengerWall object): a chosen line shows in the Text
 * "My Message" and goes to the opponent (through ServerMessenger), where it shows in the Text
 * "Opponent Message" with the chat sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileMessenger : MonoBehaviour {

	public Text myMessage;
	public Text opponentMessage;

	public void ShowAndSendMessage (string message) {
		Show(ref myMessage, "My Message", message);
		ServerController server = ServerController.serverController;
		if (server && server.serverMessenger)
			server.serverMessenger.SendChat(message);
	}

	public void ShowOpponentMessage (string message) {
		Show(ref opponentMessage, "Opponent Message", message);
		MainMenuInterfaceManager menu = FindObjectOfType<MainMenuInterfaceManager>();
		if (menu)
			menu.PlaySound(MainMenuInterfaceManager.SFX.Chat);
	}

	static void Show (ref Text text, string name, string message) {
		if (!text) {
			GameObject found = GameObject.Find(name);
			if (found)
				text = found.GetComponent<Text>();
		}
		if (text)
			text.text = message;
		Debug.Log(name + ": " + message);
	}
}
