/*
 * Chat beside the two profiles (on the MessengerWall object): a chosen line shows by this player's
 * profile and goes to the opponent (through ServerMessenger), where it shows by the opponent's
 * profile with the chat sound. The Text "My Message" sits by the blue profile and "Opponent
 * Message" by the red one, so a red player's own lines go in "Opponent Message".
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileMessenger : MonoBehaviour {

	public Text myMessage;
	public Text opponentMessage;

	public void ShowAndSendMessage (string message) {
		Show(ref myMessage, Side(true), message);
		ServerController server = ServerController.serverController;
		if (server && server.serverMessenger)
			server.serverMessenger.SendChat(message);
	}

	public void ShowOpponentMessage (string message) {
		Show(ref opponentMessage, Side(false), message);
		MainMenuInterfaceManager menu = FindObjectOfType<MainMenuInterfaceManager>();
		if (menu)
			menu.PlaySound(MainMenuInterfaceManager.SFX.Chat);
	}

	static string Side (bool mine) {
		return mine != MultiplayerManager.instance.isRed ? "My Message" : "Opponent Message";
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
