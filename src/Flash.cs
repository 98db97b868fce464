/*
 * Shows and hides a set of FOGAnimation objects together: OnEnable starts them hidden,
 * StartFlashing activates them and plays the no-coins sound, and StopFlashing turns them off
 * again, also when reached through OnFOGAnimationClose.
 */
using UnityEngine;

public class Flash : MonoBehaviour {

    public FOGAnimation[] flashes;

    void OnEnable()
    {
        if (flashes != null)
        {
            foreach (FOGAnimation FA in flashes)
            {
                FA.gameObject.SetActive(false);
                FA.enabled = false;
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {
	}

    public void StartFlashing()
    {
        if (flashes != null)
        {
            foreach (FOGAnimation FA in flashes)
            {
                FA.gameObject.SetActive(true);
                FA.enabled = true;
            }
        }
        // The sound plays even when flashes is null, and this call needs a
        // MainMenuInterfaceManager in the scene to find.
        FindObjectOfType<MainMenuInterfaceManager>().PlaySound(MainMenuInterfaceManager.SFX.NoCoins);
    }

    public void StopFlashing()
    {
        if (flashes != null)
        {
            foreach (FOGAnimation FA in flashes)
            {
                FA.gameObject.SetActive(false);
                FA.enabled = false;
            }
        }
    }

    public void OnFOGAnimationClose()
    {
        StopFlashing();
    }
}
