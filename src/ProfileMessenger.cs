/*
 * Chat beside the two profiles (on the MessengerWall object): a chosen line shows by this player's
 * profile and goes to the opponent (through ServerMessenger), where it shows by the opponent's
 * profile with the chat sound. The Text "My Message" sits by the blue profile and "Opponent
 * Message" by the red one, so a red player's own lines go in "Opponent Message".
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileMessenger : MonoBehaviour {

	public void ShowAndSendMessage (string message) {
		Show(Side(true), message);
		ServerController server = ServerController.serverController;
		if (server && server.serverMessenger)
			server.serverMessenger.SendChat(message);
	}

	public void ShowOpponentMessage (string message) {
		Show(Side(false), message);
		MainMenuInterfaceManager menu = FindObjectOfType<MainMenuInterfaceManager>();
		if (menu)
			menu.PlaySound(MainMenuInterfaceManager.SFX.Chat);
	}

	static string Side (bool mine) {
		return mine != MultiplayerManager.instance.isRed ? "My Message" : "Opponent Message";
	}

	static void Show (string name, string message) {
		GameObject found = GameObject.Find(name);
		Text text = found ? found.GetComponent<Text>() : null;
		if (text)
			text.text = message;
		Debug.Log(name + ": " + message);
	}
}
