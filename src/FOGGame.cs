/*
 * Runs one pool table in a match, kept as a single instance in me. On wake it applies the room's
 * table skin, or a random one, and hides the hand and wrong-ball markers. Each frame it keeps the
 * glow and the visible markers over their targets. Until both players' ready flags are true in the
 * Photon room properties, it polls those flags and then sends ReadyToPlayClient once. It also
 * holds the XP and level formulas and the practice-end check.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FOGGame : MonoBehaviour
{
    public const string PROPERTIES_PLAYER1_READY = "Player 1 Ready";
    public const string PROPERTIES_PLAYER2_READY = "Player 2 Ready";

    public const string PROPERTIES_PLAYER1_LEVELUP = "Player 1 Level Up";
    public const string PROPERTIES_PLAYER2_LEVELUP = "Player 2 Level Up";

    public const string PROPERTIES_TABLE_COLOUR = "Table Colour";

    public const int MATCH_FEE = 25;
    public const int BASE_XP = 20;
    public const int MATCHES_FOR_FIRST_LEVEL_UP = 5;

    /// <summary>
    /// Below 100 XP the level is 1. Above that, integer division applies: 100 XP gives 1 + 100/100
    /// = 2, 150 gives 3, and 249 gives 1 + 398/100 = 4.
    /// </summary>
    public static int XPToLevel(int XP)
    {
        if (XP < 100)
        {
            return 1;
        }
        return 1 + (2 * XP - 100) / 100;
    }

    /// <summary>
    /// Beating an equal or lower level gives less, and beating a higher level gives more. For
    /// example, a difference of 0 gives 20, 1 gives (int)(20/1.5) = 13, 2 gives 10, and -2 gives
    /// 40.
    /// </summary>
    public static int XPAward(int myLevel, int hisLevel)
    {
        int difference = myLevel - hisLevel;
        int xpAward;
        if (difference >= 0)
        {
            xpAward = (int) (BASE_XP * (1 / (1 + Mathf.Abs(difference) / 2f)));
        } else
        {
            xpAward = (int) (BASE_XP * (1 + Mathf.Abs(difference) / 2f));
        }
        Debug.Log(xpAward + " XP gained!");
        return xpAward;
    }

    public GameObject Glow;
    public Image Hand;
    public Image WrongBall;
	public ModelToUI UICue;
    
    public static FOGGame me;
    [NonSerialized]
    public GameObject glowInstance;
    protected Transform glowInstanceTransform;
    public int RPCsThisGame;
    protected bool gameStarted = false;
    public Color Player1Colour = Color.blue;
    public Color Player2Colour = Color.red;
    public MeshRenderer[] skinnableComponents;
    public Material[] tableSkins;
    /// <summary>
    /// An index at or past the end of tableSkins leaves the table unchanged.
    /// </summary>
    public void SkinTable(int skin)
    {
        if (skin < tableSkins.Length)
        {
            foreach (MeshRenderer skinnableComponent in skinnableComponents)
            {
                skinnableComponent.material = tableSkins[skin];
            }
        }
    }

	public InGameScreen inGameUI;

    public AudioClip[] roamingSounds;
    public AudioSource roamingAudio;

    void Awake()
    {
        if (me)
            Destroy(this);
        else
            me = this;
        SkinTable(PhotonNetwork.room != null && PhotonNetwork.room.customProperties != null && PhotonNetwork.room.customProperties.ContainsKey(FOGGame.PROPERTIES_TABLE_COLOUR) ? (int)PhotonNetwork.room.customProperties[FOGGame.PROPERTIES_TABLE_COLOUR] : (int)UnityEngine.Random.Range(0, MultiplayerManager.instance.tableSkins));
        try
        {
            Debug.Log(PhotonNetwork.room.customProperties.ToStringFull());
        } catch
        {
        }
        inGameUI = FindObjectOfType<InGameScreen>();
        // Practice has no ready handshake, so the start check in Update is skipped from the
        // beginning.
        if (inGameUI.practiceMode)
            gameStarted = true;
        Hand = GameObject.Find("Hand").GetComponent<Image>();
        // Alpha 0 hides a marker. Update only repositions markers that are visible.
        Hand.color = new Color(1f, 1f, 1f, 0f);
        WrongBall = GameObject.Find("Wrong Ball").GetComponent<Image>();
        WrongBall.color = new Color(1f, 1f, 1f, 0f);
        UICue = GameObject.Find("UICue").GetComponent<ModelToUI>();
		MultiplayerManager.instance.Pause(false);
    }

    public void ShowHand(Transform where)
    {
        Vector3 offset = Vector3.zero;
        try
        {
            offset = new Vector3(InGameScreen.cueController.ballRadius, 0, 0);
        }
        catch { ; }
        ShowGraphic(Hand, where, offset);
    }

    /// <summary>
    /// A null target hides the graphic, and a non-null target makes it fully opaque and places it
    /// at the target's screen position.
    /// </summary>
    public void ShowGraphic(Image what, Transform where, Vector3 offset = default(Vector3))
    {
        if (what)
            what.color = where != null ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0f);
        if (where)
        {
            try
            {

                what.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(where.position + offset);
            }
            catch { ; }

        }
    }

    /// <summary>
    /// Only one glow exists at a time; later calls return it unchanged even with a different
    /// parent. Update keeps it on the parent each frame.
    /// </summary>
    public GameObject MakeGlow(Transform parent, bool remote = false)
    {
        if (glowInstance)
            return glowInstance;
        glowInstance = GameObject.Instantiate(Glow);
        glowInstanceTransform = parent;
        glowInstance.transform.position = parent.position;
        glowInstance.transform.rotation = parent.rotation;
        glowInstance.transform.localScale = Vector3.one;
        return glowInstance;
	}

	// Use this for initialization
	void Start()
    {
	
	}

    // Update is called once per frame
    void Update()
    {
        if (glowInstance)
        {
            glowInstance.transform.position = glowInstanceTransform.position;
            glowInstance.transform.rotation = glowInstanceTransform.rotation;
            glowInstance.transform.localScale = Vector3.one;
        }
        if (Hand)
        {
            // A visible hand tracks the cue ball, offset one ball radius to the side.
            if (Hand.color.a > 0)
                me.Hand.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(InGameScreen.cueController.ballController.transform.position + new Vector3(InGameScreen.cueController.ballRadius, 0, 0));
        }
        if (WrongBall)
        {
            if (WrongBall.color.a > 0)
                me.WrongBall.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(InGameScreen.cueController.collisionSphere.transform.position);
        }
        if (gameStarted)
            return;
        // Both flags must be present and true. The gameStarted guard makes ReadyToPlayClient go
        // out only once.
        if (PhotonNetwork.room.customProperties.ContainsKey(PROPERTIES_PLAYER1_READY) && PhotonNetwork.room.customProperties.ContainsKey(PROPERTIES_PLAYER2_READY) && (bool)(PhotonNetwork.room.customProperties[PROPERTIES_PLAYER1_READY]) && (bool)(PhotonNetwork.room.customProperties[PROPERTIES_PLAYER2_READY]))
        {
            ServerController.serverController.SendMessage("ReadyToPlayClient");
            gameStarted = true;
        }
    }

    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        Debug.Log("FOGGame says Room properties changed:\n" + PhotonNetwork.room.customProperties.ToStringFull());
        // Keeps the MultiplayerManager copy of the room properties current with each change.
        MultiplayerManager.instance.roomProperties.Merge(propertiesThatChanged);
    }

	public bool PracticeCheck(){
		int ballsLeft = 0;
        bool finished = false;
        try
        {
            // The counter goes up for balls that are not out. With one or none left, practice
            // counts as finished.
            foreach (BallController bc in FindObjectsOfType<BallController>())
            {
                if (!bc.ballIsOut)
                    ballsLeft++;
            }
            if (ballsLeft <= 1)
                finished = true;
            else
                finished = false;
        } catch {
            Debug.Log("No balls found!");
            finished = true;
        }
        // The finish handler is called only when connected and not in Photon offline mode, but the
        // result is returned either way.
        if (finished && PhotonNetwork.connected && !PhotonNetwork.offlineMode)
            inGameUI.OnPracticeFinished();
		return finished;
	}

    void OnDestroy()
    {
        if (glowInstance)
            Destroy(glowInstance);
        // Passing null hides the hand marker.
        ShowHand(null);
    }
}
