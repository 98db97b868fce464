/*
 * Registers these targets with the server's AI logic in matches with playWithAI set and destroys
 * them in other matches, doing neither when no MultiplayerManager exists.
 */
using UnityEngine;

public class TargetsAI : MonoBehaviour {

	public Target[] targets;

	void Awake () {
		if (!MultiplayerManager.instance) {
			return;
		}

		if (!MultiplayerManager.instance.playWithAI) {
			Destroy(gameObject);
			return;
		}
		
		ServerController.logicAI.targetsAI = this;
	}

}
