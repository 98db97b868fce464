/*
 * Grants a coin bonus once per calendar day after waiting for Global.myInstance to exist. It shows
 * a popup with a coin sound, sends an analytics event, and then stores today's date as the last
 * login so the bonus is not granted again that day.
 */
using UnityEngine;
using System.Collections;
using System;

public class DailyBonus : MonoBehaviour {
	public FOGPopup popup;
	public int bonus = 20;
	// Use this for initialization
	IEnumerator Start () {
		while (!Global.myInstance) yield return null;
		Debug.Log((System.DateTime.Today.Subtract(Convert.ToDateTime(PlayerStats.lastLogin))).Days + " days ago");

		// lastLogin is stored as midnight of a day, so Days reaches 1 only from the next calendar
		// day, and a second launch on the same day gives 0.
		if (System.DateTime.Today.Subtract(Convert.ToDateTime(PlayerStats.lastLogin)).Days > 0) {
			popup.Popup("+" + bonus + " coins\nfor playing today!", MainMenuInterfaceManager.SoundEffect( MainMenuInterfaceManager.SFX.Coins));
			popup.gameObject.active = true;
			PlayerStats.coins += bonus;

			Analytics.gua.sendEventHit((Global.myInstance.Game != string.Empty ? "(" + Global.myInstance.Game +") ": string.Empty ) + "Player", "DailyBonus" ,  "Last registered " + System.DateTime.Today.Subtract(Convert.ToDateTime(PlayerStats.lastLogin)).Days + " days ago", Global.level < 1 ? Application.loadedLevel + Global.level : Global.level);
		}
		PlayerStats.lastLogin = DateTime.Today.ToString();
	}

	// Update is called once per frame
	void Update () {
	
	}
}
