/*
 * Builds a two-column grid of message buttons at Start, sized from the container's own rect. When
 * there are more rows than fit, the buttons go into the ScrollRect content. The panel opens and
 * closes by lerping its y scale over animationTime, starting from the time set by Trigger or
 * Close. A chosen message comes in through SendChosenMessage, is passed to a ProfileMessenger on
 * the same object, and the panel then closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessengerWall : MonoBehaviour {

    public string[] messages;
    public GameObject messagePrefab;
    protected float containerW, containerH;
    protected RectTransform containerRT;
    public Font font;
    public uint fontSize = 20;

    [SerializeField]
    protected bool isClosed;
    protected float animationStart;
    public float animationTime = 0.5f;
    protected RectTransform scroller;

    public void Trigger()
    {
        // Flips the target state and restarts the timer, so toggling mid-animation makes the scale
        // jump to the start of the new direction.
        isClosed = !isClosed;
        animationStart = Time.time;
    }

    public GameObject triggerButton;

    void ToggleTriggerButton()
    {
        Button button = triggerButton.GetComponent<Button>();
        Image img = triggerButton.GetComponent<Image>();
        button.interactable = !button.interactable;
        // Alpha toggles to 1 only when it is exactly 0; any other value becomes 0.
        img.color = new Color(img.color.r, img.color.g, img.color.b, (img.color.a == 0) ? 1 : 0);
    }

    void OnEnable() 
    {
        Button button = triggerButton.GetComponent<Button>();
        Image img = triggerButton.GetComponent<Image>();
        button.interactable = true;
        img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
    }

	// Use this for initialization
	void Start () {
        // Backdating the start by two animation lengths makes the first lerp factor at least 1, so
        // the panel starts fully in its current state.
        animationStart = Time.time - 2 * animationTime;

        containerRT = gameObject.GetComponent<RectTransform>();
        containerW = containerRT.rect.width;
        containerH = containerRT.rect.height;

        scroller = gameObject.GetComponent<ScrollRect>().content;

        // Number of whole button rows that fit in the content's height. For example, 300 / 60
        // gives 5.
        int rows = (int)(scroller.rect.height / containerH);

        print(rows + " rows max");

        // Two buttons per row, and (n + 1) / 2 rounds up. With 11 messages that makes 6 rows,
        // which exceeds 5, so the grid scrolls.
        bool needToScroll = (messages.Length + 1) / 2 > rows;

        for (int i = 0; i < messages.Length; i++)
        {
            // Reverses the order so the last message sits in the bottom row and the first message
            // ends up at the top.
            int j = messages.Length - i - 1;

            GameObject child = Instantiate(messagePrefab);
            RectTransform childRT = child.GetComponent<RectTransform>();

            child.transform.SetParent(needToScroll ? scroller : gameObject.transform);

            // An empty entry shows its 1-based index instead. An empty messages[2] reads "3".
            child.GetComponentInChildren<Text>().text = messages[j] != string.Empty ? messages[j] : (j + 1).ToString();
            child.name = child.GetComponentInChildren<Text>().text;
            childRT.pivot = new Vector2(0, 0);

            childRT.anchorMax = Vector2.zero;
            childRT.anchorMin = Vector2.zero;
            // Even i goes in the right half and odd i in the left, with the row given by i / 2.
            // For odd counts, message 0 lands alone on the right of the top row.
            childRT.anchoredPosition = new Vector2((i % 2 == 0) ? containerW / 2 : 0, containerH * (i / 2));
            childRT.sizeDelta = new Vector2((containerW / 2), containerH);
            childRT.localScale = Vector3.one;
        }

        scroller.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.CeilToInt(messages.Length / 2f) * containerH);
        // When scrolling, the container is clipped to the rows that fit; otherwise it matches the
        // full grid height.
        containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, needToScroll ? rows * containerH :
            Mathf.CeilToInt(messages.Length / 2f) * containerH);

        // Starts collapsed at zero height.
        containerRT.localScale = new Vector3(1, 0, 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (isClosed)
        {
            // The full-size target takes the sign of the trigger button's y scale, so a flipped
            // button opens the panel mirrored. Vector3.Lerp clamps the factor at 1 once
            // animationTime has passed.
            containerRT.localScale = Vector3.Lerp(new Vector3(1, Mathf.Sign(triggerButton.transform.localScale.y) * 1, 1), new Vector3(1, 0, 1), (Time.time - animationStart) / animationTime);
        }
        else
        {
            // Blocks cue rotation again every frame while the panel is open.
            MultiplayerManager.instance.canRotateCue = false;
            containerRT.localScale = Vector3.Lerp(new Vector3(1, 0, 1), new Vector3(1, Mathf.Sign(triggerButton.transform.localScale.y) * 1, 1), (Time.time - animationStart) / animationTime);
        }
    }

    public void SendChosenMessage(string msg)
    {
        print(msg);
        // Any exception from a missing ProfileMessenger or from sending is swallowed, so Close
        // still runs.
        try
        {
            gameObject.GetComponent<ProfileMessenger>().ShowAndSendMessage(msg);
        }
        catch
        {

        }
        Close();
    }

    public void Close()
    {
        isClosed = true;
        animationStart = Time.time;

        // Rotation is given back only when there is no server controller or it is this player's
        // turn.
        if(!ServerController.serverController || ServerController.serverController.isMyQueue)
        {
            MultiplayerManager.instance.canRotateCue = true;
        }
    }

    void OnFOGAnimationClose()
    {
        ToggleTriggerButton();
    }
}
