/*
 * Polls the main menu every frame and hides the particle object while the menu is in in-game mode,
 * showing it in every other mode.
 */
using UnityEngine;

public class MenuParticles : MonoBehaviour {

    public GameObject myParticles;
    public GameObject myBackground;

    MainMenuInterfaceManager myMenu;

	// Use this for initialization
	void Start () {
        myMenu = FindObjectOfType<MainMenuInterfaceManager>();
	}
	
	// Update is called once per frame
	void Update () {
        if (!myMenu) return;

        if (myMenu.menuMode == MenuMode.InGameMenu)
        {
            if (myParticles) myParticles.SetActive(false);
        }
        else
        {
            if (myParticles) myParticles.SetActive(true);
        }
	}
}
