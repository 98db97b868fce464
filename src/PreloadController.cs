/*
 * Unless testing is set, loads the main menu scene asynchronously at start-up, and the coroutine
 * waits until the load finishes.
 */
using UnityEngine;
using System.Collections;

public class PreloadController : MonoBehaviour {

	private float loadingTimer = 0f;
	public bool testing = false;

	IEnumerator Start () {

		if(!testing)
		{
			Debug.Log("Starting to load");

			AsyncOperation async = Application.LoadLevelAsync(MultiplayerManager.MAIN_MENU);
			yield return async; 
			Debug.Log("Loading complete");
		}
	}


}
