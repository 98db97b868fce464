/*
 * Keeps the quick match button in step with the connection state. While Photon is outside its
 * lobby and the network is in use, each frame may start the manager's Connect coroutine, animates
 * dots on the label and disables the button. Once in the lobby, or offline, the button and
 * entrance fee return, and a pending auto-lobby request clicks the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MainMenuPanel : MonoBehaviour
{

    public Text debugText;
    public Text quickMatchText;
    public Canvas canvas;
    private Vector2 panelPosition;
    private bool scrolling;
    private float horizontalSpeed;
    private float tempTouchPos;
    private float ticker;
    private bool showFullSpectatorInfo;
    private MultiplayerManager multiplayerManager;
    public Scrollbar scrollBar;

    public Button quickMatchButton;
    private EntranceFee entranceFee;
    public GameObject AutoLobby;

    float decelerationRate = 0.9f;

    // Use this for initialization

    void Start()
    {
        panelPosition = GetComponent<RectTransform>().anchoredPosition;
        // If the manager object is missing, the exception is logged and the field stays null,
        // which makes Update return immediately.
        try
        {
            multiplayerManager = GameObject.Find("MultiplayerManager").GetComponent<MultiplayerManager>();
            if (multiplayerManager.AutoLobby)
            {
                AutoLobby.active = true;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        entranceFee = GetComponentInChildren<EntranceFee>();
        if (entranceFee)
        {
            entranceFee.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        quickMatchText.text = "Connecting to live server\n...";
        panelPosition.x = 0;
    }
    void Update()
    {
        if (!multiplayerManager) return;
        if (!PhotonNetwork.insideLobby && multiplayerManager.useNetwork)
        {
            // A new attempt starts only when the device is reachable and Photon is neither
            // connecting nor connected, so attempts are not stacked while one is in progress.
            if (multiplayerManager.useNetwork
                && Application.internetReachability != NetworkReachability.NotReachable
                && PhotonNetwork.connecting == false 
                && PhotonNetwork.connected == false
                && PhotonNetwork.connectedAndReady == false)
        {
                multiplayerManager.StartCoroutine("Connect");
            }

            ticker += Time.deltaTime;
            // ticker cycles through 0–0.8 s: above 0.6 three dots, above 0.4 two, above 0.2 one,
            // else none; at 0.5 the label shows two.
            if (ticker > 0.6f)
            {
                quickMatchText.text = "Connecting to live server\n...";
            }
            else if (ticker > 0.4f)
            {
                quickMatchText.text = "Connecting to live server\n..";
            }
            else if (ticker > 0.2f)
            {
                quickMatchText.text = "Connecting to live server\n.";
            }
            else if (ticker > 0.0f)
            {
                quickMatchText.text = "Connecting to live server\n";
            }

            if (ticker > 0.8f)
            {
                ticker = 0;
            }

            if (entranceFee)
            {
                entranceFee.gameObject.SetActive(false);
            }

            quickMatchButton.interactable = false;
        }

        // When offline with useNetwork on, the block above also runs this frame, but this one runs
        // second, so its text and button state win.
        if (PhotonNetwork.insideLobby || (Application.internetReachability == NetworkReachability.NotReachable || !multiplayerManager.useNetwork))
        {
            if (entranceFee)
            {
                entranceFee.gameObject.SetActive(true);
            }
            // Without an EntranceFee child the button is always clickable here; with one, it
            // follows canCharge.
            quickMatchButton.interactable = entranceFee ? entranceFee.canCharge : true;
            quickMatchText.text = "Quick Match";
            // Consumes the auto-lobby request once: both flags are cleared before the click, so
            // later frames do not click again.
            if (AutoLobby.active)
            {
                multiplayerManager.AutoLobby = false;
                AutoLobby.active = false;
                quickMatchButton.onClick.Invoke();
            }
        }
    }

    public void JoinMultiplayer()
    {
        Debug.Log("Fffffff");
    }

    void Msg(string msg, bool append = false)
    {
        if (append)
        {
            debugText.text += "\n" + msg;
        }
        if (!append)
        {
            debugText.text = msg;
        }
    }


    /// <summary>
    /// Photon calls these by method name on connection failures; they only log.
    /// </summary>
    void OnConnectionFail ()
    {
        Debug.Log("Connection Failed");
    }

    void OnFailedToConnectToPhoton()
    {
        Debug.Log("Failed To Connect To Photon");
    }

}
