/*
 * Drives the main menu's screens and sound effects. Public Switch methods set switchMode and
 * menuMode and activate screens, then Update eases RectTransforms each frame according to
 * switchMode; returning to the main menu ends by reloading the main menu scene. Sounds use a pool
 * of AudioSources on this object that grows whenever every source is busy. String overloads are
 * parsed into SFX, and clips are looked up from whichever manager FindObjectOfType returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class MainMenuInterfaceManager : MonoBehaviour {

    /// <summary>
    /// Names must match the strings passed to the string overloads; Enum.Parse throws
    /// ArgumentException for any other name, and case matters.
    /// </summary>
    public enum SFX
    {
        Click, Clock, Match, Win, LevelUp, NoCoins, Chat, Foul, Coins,
        AmbienceLobby, AmbienceGame,RandomGameSound1, RandomGameSound2
    }

    public GameObject firstPlayEver;
    public MenuMode menuMode;
    public SwitchMode switchMode;
    public RectTransform mainMenu, waitingLobby, statsMenu, gameOverMenu, inGameMenu;
    public InputField nameField;
    public Text currentName;

    /// <summary>
    /// The screen currently shown or being left; SwitchToMainMenuUpdate slides it back and hides
    /// it.
    /// </summary>
    private RectTransform currentScreen;

    /// <summary>
    /// Starting positions captured in Awake and used as the places screens slide back to.
    /// </summary>
    private Vector2 initMainMenuPos, initLobbyPos, initStatsMenu, initGameOverMenu,
    initInGameMenu;
    
    public Vector2 mainMenuTargetPosition, subMenuTargetPosition;

    private Vector2 currentOrigin;

    [Header("Sound Effects")]
    public AudioClip Click;
    public AudioClip Clock, Match, Win, LevelUp, NoCoins, Chat, Foul, Coins;
    public AudioClip AmbienceLobby, AmbienceGame, RandomGameSound1, RandomGameSound2;

    /// <summary>
    /// Pool of sources on this GameObject: one is added in Awake and PlaySound adds more when all
    /// are playing; none are removed here.
    /// </summary>
    protected List<AudioSource> AudioPlayer = new List<AudioSource>();

    void Awake()
    {
        firstPlayEver.SetActive(false);
        // Captured before any switch moves the panels, so the main menu can return to its layout
        // position.
        initMainMenuPos = mainMenu.anchoredPosition;
        initLobbyPos = waitingLobby.anchoredPosition;
        initStatsMenu = statsMenu.anchoredPosition;
        initGameOverMenu = gameOverMenu.anchoredPosition;

        currentScreen = mainMenu;

        AudioPlayer.Add(gameObject.AddComponent<AudioSource>());

        AudioPlayer[0].playOnAwake = false;

        // An empty saved name marks a first play and shows firstPlayEver; otherwise the name is
        // written back unchanged.
        string nameGiven = PlayerStats.playerName;
        if (nameGiven != string.Empty)
        {
            Debug.Log("I am " + nameGiven);
            PlayerStats.playerName = nameGiven;
        }
        else
        {
            //first play ever
            firstPlayEver.SetActive(true);
        }
    }
    void Start()
    {
        Initialise();
    }

    void Initialise()
    {
        waitingLobby.gameObject.SetActive(false);
        statsMenu.gameObject.SetActive(false);
        gameOverMenu.gameObject.SetActive(false);

        // Re-enables main menu buttons that DisableMainMenu turns off during transitions.
        foreach (Button button in mainMenu.GetComponentsInChildren<Button>())
        {
            button.interactable = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each mode keeps animating every frame until another Switch method changes switchMode;
        // none of the update methods resets it.
        switch (switchMode)
        {
            case SwitchMode.SwitchToWaitingLobby:
                SwitchToNewScreenUpdate(waitingLobby);
                break;
            case SwitchMode.SwitchToMenu:
                SwitchToMainMenuUpdate();
                break;
            case SwitchMode.SwitchToStats:
                SwitchToNewScreenUpdate(statsMenu);
                break;
            case SwitchMode.SwitchToGameOver:
                SwitchToNewScreenUpdate(gameOverMenu);
                break;
            case SwitchMode.SwitchToInGame:
                // The main menu leaves toward mainMenuTargetPosition, and any other current screen
                // leaves toward subMenuTargetPosition.
                EaseScreenOutUpdate(currentScreen, currentScreen != mainMenu);
                break;
        }
    }

    void DisableMainMenu()
    {
         foreach (Button button in mainMenu.GetComponentsInChildren<Button>())
         {
             button.interactable = false;
         }
    }

    public void SwitchToWaitingLobby()
    {
        // Repeated calls during the transition are ignored, so the clock loop is not restarted.
        if (switchMode == SwitchMode.SwitchToWaitingLobby)
        {
            return;
        }

        DisableMainMenu();

        waitingLobby.gameObject.SetActive(true);
        switchMode = SwitchMode.SwitchToWaitingLobby;

        PlayLoop("Clock");
    }

    public void SwitchToOptions()
    {

    }

    public void SwitchToPractice()
    {
        SwitchToInGame();
        MultiplayerManager.instance.Practice();

    }

    public void SwitchToGameOver()
    {
        Debug.Log("Switch To Game Over");
        DisableMainMenu();

        switchMode = SwitchMode.SwitchToGameOver;
        menuMode = MenuMode.GameOverMenu;
        gameOverMenu.gameObject.SetActive(true);
        currentScreen = gameOverMenu;
    }

    public void SwitchToInGame()
    {
        DisableMainMenu();
        switchMode = SwitchMode.SwitchToInGame;

        menuMode = MenuMode.InGameMenu;
        inGameMenu.gameObject.SetActive(true);
    }

    void SwitchToNewScreenUpdate(RectTransform screen)
    {
        if (Vector2.Distance(screen.anchoredPosition, mainMenuTargetPosition) > 0.05f)
        {
            mainMenu.anchoredPosition = Vector2.Lerp(mainMenu.anchoredPosition, mainMenuTargetPosition, 0.1f);
        }

        if (Vector2.Distance(screen.anchoredPosition, Vector2.zero) > 0.05f)
        {
            // Each frame closes 10% of the remaining gap: from 500 units away the screen goes to
            // 450, then 405, and needs about 88 frames to get within 0.05.
            screen.anchoredPosition = Vector2.Lerp(screen.anchoredPosition, Vector2.zero, 0.1f);
        }
        else
        {
            // On arrival the main menu is hidden, and the screen is snapped exactly to zero and
            // recorded as currentScreen.
            mainMenu.gameObject.SetActive(false);
            screen.anchoredPosition = Vector2.zero;
            currentScreen = screen;
        }
    }

    void SwitchBetweenScreensUpdate(RectTransform screenFrom, RectTransform screenTo)
    {
        // Same pattern between two sub-screens: screenFrom heads to subMenuTargetPosition and is
        // hidden once screenTo reaches zero.
        if (Vector2.Distance(screenTo.anchoredPosition, subMenuTargetPosition) > 0.05f)
        {
            screenFrom.anchoredPosition = Vector2.Lerp(screenFrom.anchoredPosition, subMenuTargetPosition, 0.1f);
        }

        if (Vector2.Distance(screenTo.anchoredPosition, Vector2.zero) > 0.05f)
        {
            screenTo.anchoredPosition = Vector2.Lerp(screenTo.anchoredPosition, Vector2.zero, 0.1f);
        }
        else
        {
            screenFrom.gameObject.SetActive(false);
            screenTo.anchoredPosition = Vector2.zero;
        }
    }

    void EaseScreenOutUpdate(RectTransform screen, bool Horizontal=true)
    {
        if (Vector2.Distance(screen.anchoredPosition, Horizontal ? subMenuTargetPosition : mainMenuTargetPosition) > 0.05f)
        {
            screen.anchoredPosition = Vector2.Lerp(screen.anchoredPosition, Horizontal ? subMenuTargetPosition : mainMenuTargetPosition, 0.1f);
        }
        else
        {
            // This only deactivates the screen; switchMode stays SwitchToInGame, so this check
            // repeats every frame.
            screen.gameObject.SetActive(false);
        }
    }

    public void SwitchToMainMenu()
    {
        // The checks run in order, so a later matching case overrides an earlier one; when none
        // match, switchMode is left as it was and no slide back begins.
        mainMenu.gameObject.SetActive(true);
        PhotonNetwork.Disconnect();

        if (menuMode == MenuMode.StatsMenu)
        {
            currentScreen = statsMenu;
            currentOrigin = initStatsMenu;
            switchMode = SwitchMode.SwitchToMenu;
        }


        // The switchMode test also covers the waiting stage, before InsideRoom has set
        // MenuMode.Lobby.
        if (menuMode == MenuMode.Lobby || switchMode == SwitchMode.SwitchToWaitingLobby)
        {

            currentScreen = waitingLobby;
            currentOrigin = initLobbyPos;
            switchMode = SwitchMode.SwitchToMenu;
            PhotonNetwork.Disconnect();
            // An interstitial is shown when leaving the lobby or the game over screen, but not the
            // stats screen.
            Global.ShowInterstitial();
        }

        if (menuMode == MenuMode.GameOverMenu)
        {
            currentScreen = gameOverMenu;
            currentOrigin = initGameOverMenu;
            switchMode = SwitchMode.SwitchToMenu;
            Global.ShowInterstitial();
        }
    }

    void SwitchToMainMenuUpdate()
    {
            if (Vector2.Distance(mainMenu.anchoredPosition, initMainMenuPos) > 0.05f)
            {
                // A factor of 0.3 brings the main menu back faster than the 0.1 used for other
                // screens.
                mainMenu.anchoredPosition = Vector2.Lerp(mainMenu.anchoredPosition, initMainMenuPos, 0.3f);
            }
            else
            {
                currentScreen.gameObject.SetActive(false);
                mainMenu.anchoredPosition = initMainMenuPos;
                // Once the main menu is home, the whole main menu scene is reloaded, so the
                // slide-out of currentScreen below only runs until then.
                Application.LoadLevel(MultiplayerManager.MAIN_MENU);
              
            }

            if (Vector2.Distance(currentScreen.anchoredPosition, currentOrigin) > 0.05f)
            {
                currentScreen.anchoredPosition = Vector2.Lerp(currentScreen.anchoredPosition, currentOrigin, 0.1f);
            }
    }

    public void NameChange()
    {
        // Toggles between editing and showing: the first call opens an empty field, and the second
        // closes it and applies any non-empty entry after BannedWords.checkSwearing.
        if (currentName.enabled)
        {
            nameField.gameObject.SetActive(true);
            currentName.enabled = false;
            nameField.text = string.Empty;
        }
        else
        {
            nameField.gameObject.SetActive(false);
            currentName.enabled = true;
            if (nameField.text != string.Empty)
            {
                PlayerStats.playerName = BannedWords.checkSwearing(nameField.text);
                currentName.text = PlayerStats.playerName;
            }
        }
    }

    public void SwitchToStats()
    {
        statsMenu.gameObject.SetActive(true);
        switchMode = SwitchMode.SwitchToStats;
        menuMode = MenuMode.StatsMenu;

        // Re-finds the name label by object name, replacing the inspector reference.
        currentName = GameObject.Find("Player Name").GetComponent<Text>();
        currentName.text = PlayerStats.playerName;
        nameField.gameObject.SetActive(false);
    }

    public void MoreGames()
    {
        Global.moreGames();
    }

    public void MoreApps()
    {
        Global.moreApps();
    }

    //Sfx method
    public void PlayLoop(string effect)
    {
        SFX soundToPlay = (SFX)System.Enum.Parse(typeof(SFX), effect);
        PlayLoop(soundToPlay);
    }

    public void PlayLoop(SFX sound)
    {
        // Starts the clip only if it is not already playing, then loops the first source found
        // playing it.
        PlaySoundXOR(sound);

        foreach (AudioSource audioSource in AudioPlayer)
        {
            if (audioSource.isPlaying && audioSource.clip == SoundEffect(sound))
            {
                audioSource.loop = true;
                return;
            }
        }
    }

    public void PlaySoundXOR(string effect)
    {
        SFX soundToPlay = (SFX)System.Enum.Parse(typeof(SFX), effect);
        PlaySoundXOR(soundToPlay);
    }
    public void PlaySoundXOR(SFX sound)
    {
        //Cycle through audio Player for sound already playing
        foreach (AudioSource audioSource in AudioPlayer)
        {
            // Through these XOR methods, only one copy of a clip plays at a time.
            if (audioSource.isPlaying && audioSource.clip == SoundEffect(sound))
            {
                return;
            }
        }
        PlaySound(sound);
    }

    public void PlaySound(string effect)
    {
        SFX soundToPlay = (SFX)System.Enum.Parse(typeof(SFX), effect);
        PlaySound(soundToPlay);
    }

    public void PlaySound(SFX sound)
    {
        // i ends at the first idle source, or at Count when all are busy, which is then exactly
        // the index of the newly added source.
        int i = 0;
        //Find non-playing audioSource
        for (i = 0; i < AudioPlayer.Count; i++)
        {
            if (!AudioPlayer[i].isPlaying)
            {
                break;
            }
        }

        //Create new audioSource if none is free
        if (i >= AudioPlayer.Count)
        {
            AudioPlayer.Add(gameObject.AddComponent<AudioSource>());
            AudioPlayer[i].playOnAwake = false;
        }
        AudioPlayer[i].clip = SoundEffect(sound);

        // A missing clip leaves the source holding a null clip and silent.
        if (AudioPlayer[i].clip == null)
            return;

        AudioPlayer[i].Play();
    }

    public static AudioClip SoundEffect(SFX sound)
    {
        // Searches the scene on every call and uses that manager's clips, which may differ from
        // this instance's when several exist; returns null if none is found.
        MainMenuInterfaceManager mmim = FindObjectOfType<MainMenuInterfaceManager>();
        if (mmim == null)
        {
            return null;
        }
        switch (sound)
        {
            case SFX.Click: 
                    return mmim.Click;
            case SFX.Clock: 
                     return mmim.Clock;
            case SFX.LevelUp: 
                     return mmim.LevelUp;
            case SFX.Match: 
                    return mmim.Match;
            case SFX.NoCoins: 
                    return mmim.NoCoins;
            case SFX.Win:
                    return mmim.Win;
            case SFX.Chat:
                    return mmim.Chat;
            case SFX.Foul:
                    return mmim.Foul;
            case SFX.Coins:
                    return mmim.Coins;
            case SFX.AmbienceLobby:
                    return mmim.AmbienceLobby;
            case SFX.AmbienceGame:
                    return mmim.AmbienceGame;
            case SFX.RandomGameSound1:
                    return mmim.RandomGameSound1;
            case SFX.RandomGameSound2:
                    return mmim.RandomGameSound2;
            default: return null;
        }
    }

    
    public void StopSound(string effect)
    {
        SFX soundToPlay = (SFX)System.Enum.Parse(typeof(SFX), effect);
        StopSound(soundToPlay);
    }
    public void StopSound(SFX sound)
    {
        //Cycle through audio Player for sound already playing
        foreach (AudioSource audioSource in AudioPlayer)
        {
            // Stops every source playing the clip, not just the first, and clears loop so a reused
            // source does not repeat.
            if (audioSource.isPlaying && audioSource.clip == SoundEffect(sound))
            {
                //Stop the sound asap
                audioSource.Stop();
                //And make sure the loop is off
                audioSource.loop = false;
            }
        }
    }
}
