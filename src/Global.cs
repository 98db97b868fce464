/*
 * Keeps one persistent object that owns background music, analytics and push-notification setup,
 * in-house and external ad display, and small GUI helpers shared across scenes. Start gets the
 * AudioSource, computes the static aspect scale from the reference resolution, sets up Analytics
 * and MoreGamers, registers OneSignal, then stores itself in myInstance and survives scene loads.
 * Most static helpers read myInstance, so they need Start to have run first. In-house banners
 * arrive through OnInHouseReceived, which fills adInfo and hasInHouseAd for drawInHouseAd.
 * LoadInHouse requests a banner, or sets a flag that Update retries every frame until MoreGamers
 * reports that its instance exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using MG;
using MG.Enums;
using MG.Events;

using FOG2;

/// <summary>
/// The music methods play through the AudioSource this attribute keeps on the object, and Start
/// sets it to loop.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class Global : MonoBehaviour {

	[Header("Amazon IDs")]
	public bool isAmazon;

	public Texture2D defaultBanner, bannerBorder;
	public RectOffset bannerMargins;
	public const int MAX_SLOTS = 8;

	[Header("")]
	public Texture2D defaultAd;
	public Texture2D[] webAds;
	/// <summary>
	/// Index into webAds of the texture drawDefaultAd shows; Update advances it every
	/// changeWebAdEvery seconds and wraps it to 0 at webAds.Length.
	/// </summary>
	public int webAd;
	protected float webAdTimer;

	public Texture2D adBorder;
	/// <summary>
	/// Thickness in pixels relative to the defaultAd texture's own width; the draw methods scale it
	/// by the drawn width over that width.
	/// </summary>
	public int adBorderThickness = 15;

	public static Global myInstance;

	protected Analytics myAnalytics;
	protected MoreGamers myMoreGames;

	public static bool hasInterstitial;
	public static bool hasInHouseAd;
	public static bool hasVideoAd;
	/// <summary>
	/// Args of the last in-house banner received; stays null until OnInHouseReceived runs.
	/// </summary>
	protected static EventBannerArgs adInfo;

	public delegate void AdExit();
	/// <summary>
	/// Invoked by ShowInterstitial and after an external interstitial is dismissed, so callers can
	/// resume once an ad closes.
	/// </summary>
	public AdExit OnAdExit;

	[Header("")]
	public bool takesScreenshots;

	private float screenshotTimer;
	public float screenshotsEvery = 10f;
	
	/// <summary>
	/// GUI scale factor; Start sets it to the larger of the width and height ratios against
	/// originalWidth and originalHeight, e.g. a 2048x1280 screen against 1024x640 gives 2.
	/// </summary>
	public static float aspect = 1f;
	
	private float fpsTimer = 0;
	/// <summary>
	/// Frames counted in the current one-second window; LateUpdate copies it to framesLastSecond,
	/// which OnGUI shows, when the window closes.
	/// </summary>
	public int framesThisSecond;
	protected int framesLastSecond;
	public int overallframes = 0;
	/// <summary>
	/// Average over every frame since startup, not the last second.
	/// </summary>
	public float fps;

	public bool showFPS;
	public GUISkin FPSskin;

	[Header("Music")]
	public AudioClip Menu;
	public AudioClip Levels;
	protected AudioSource myAudio;

	/// <summary>
	/// -1 means unset; analytics events then report the loaded scene index instead.
	/// </summary>
	public static int level = -1;
	
	// quick access to a few stores
	public static string APPSTORE_GOOGLE = @"https://play.google.com/store/apps/developer?id=GAMESTUDIO.EXAMPLE";
	public static string APPSTORE_ITUNES = @"http://appstore.com/torvatocom";
	public static string APPSTORE_AMAZON = @"amzn://apps/android?s=GAMESTUDIO.EXAMPLE%20aka%20TorvaTo.com";
	public static string APPSTORE_WINDOWS = @"ms-windows-store:Publisher?name=TorvaTo.com FZE";
	public static string APPSTORE_WP8 = @"ms-windows-store:search?publisher=TorvaTo.com FZE";
	
	// IDS
	public string Game = string.Empty;
	public string MoreGamersID = string.Empty;
	
	public string BundleID = string.Empty;
	public string GameVersionOverride = string.Empty;

	public string BundleVersionCode = string.Empty;

	[Header("Apple IDs")]
	public string AppleAdmob = string.Empty;
	public string AppleAnalyticsID = string.Empty;
	public string AppleAnalyticsApp = string.Empty;
	public string AppleFyberApp = string.Empty;
	public string AppleFyberSecurityToken = string.Empty;
	public string AppleVersion = "1.0";

	[Header("Google Play IDs")]
	public string GooglePlayAdmob = string.Empty;
	public string GooglePlayAnalyticsID = string.Empty;
	public string GooglePlayAnalyticsApp = string.Empty;
	public string AndroidFyberApp = string.Empty;
	public string AndroidFyberSecurityToken = string.Empty;
	public string AndroidVersion = "1.0";

	public string AmazonAdmob = string.Empty;
	public string AmazonAnalyticsID = string.Empty;
	public string AmazonAnalyticsApp = string.Empty;
	public string AmazonVersion = "1.0";

	[Header("Windows Phone IDs")]
	public string WindowsAdmob = string.Empty;
	public string WindowsAnalyticsID = string.Empty;
	public string WindowsAnalyticsApp = string.Empty;
	public string WindowsVersion = "1.0";

	[Header("Windows Desktop IDs")]
	public string AppID = string.Empty;
	public string UnitID = string.Empty;
	public int bannerWidth = 728, bannerHeight = 90;

	[Header("WebPlayer")]
	public BrandingBar FogAPI = new BrandingBar();

	[Header("Push Notifications")]
	public string OneSignalAppID = string.Empty;
	public string GoogleProjectID = string.Empty;

	public float changeWebAdEvery = 30f;

	public static EventBannerArgs getAdInfo () {
		return adInfo;
	}

	/// <summary>
	/// A Menu clip that is already playing is left alone, so repeated calls don't restart the
	/// track; nothing happens without an AudioSource.
	/// </summary>
	public void MenuMusic () {
		if (!myAudio) return;
		if (myAudio.clip==Menu && myAudio.isPlaying) return;
		myAudio.clip = Menu;
		myAudio.Play ();
	}

	public void LevelMusic () {
		if (!myAudio) return;
		if (myAudio.clip==Levels && myAudio.isPlaying) return;
		myAudio.clip = Levels;
		myAudio.Play ();
	}

	public void StopMusic () {
		myAudio.Stop ();
	}

	IEnumerator Start () {
		if (myInstance) {
			DestroyImmediate (gameObject);
			yield return null;
		}

		myAudio = GetComponent <AudioSource>();
		if (myAudio) {
			myAudio.loop = true;
		}

		aspect = Mathf.Max (Screen.width/(float)originalWidth, Screen.height/(float)originalHeight);
	

		// Analytics setup errors are caught and printed, so the rest of startup still runs.
		try {
			setAnalytics();
		}
		catch (System.Exception e) {
			print ("Analytix error!!!: " + e);
		}

		// Not wrapped in the try, so an exception here ends Start before OneSignal is set up and
		// before myInstance is assigned.
		setMoreGamers ();

		screenshotTimer = Time.time;

		// Initialize OneSignal
		Debug.Log ("OneSignal");
		// Each received notification goes to HandleNotification, which shows it as a popup and
		// logs it.
		OneSignal.Init (OneSignalAppID, null, HandleNotification);

		// Assigned at the very end of startup; LoadInterstitial waits for this value before
		// requesting ads.
		myInstance = this;
		DontDestroyOnLoad (gameObject);
		Debug.Log ("End of Awake");
		yield return null;
	}

	/// <summary>
	/// Any exception, including the case where no FOGPopup exists in the scene, is swallowed and
	/// the message is dropped.
	/// </summary>
	public static void Popup (string message, AudioClip sound = null) {
		try {
			FindObjectOfType <FOGPopup>().Popup (message, sound);
		}
		catch {}
	}

	// Notification Handling
	protected static void HandleNotification (string message, Dictionary<string, object> additionalData, bool isActive) {
		Popup (message, null);
		Debug.Log(message);
	}

	public string AdmobID () {
		return string.Empty;
	}

	/// <summary>
	/// Reference resolution used by Start to compute aspect.
	/// </summary>
	public int originalWidth = 1024;
	public int originalHeight = 640;

	/// <summary>
	/// Reuses an Analytics component on this object or adds one, then gives it the version from
	/// getGameVersion.
	/// </summary>
	public void setAnalytics () {
		myAnalytics = gameObject.GetComponent<Analytics>();
		if (!myAnalytics) {
			myAnalytics = gameObject.AddComponent<Analytics>();
		}
		myAnalytics.appVersion = getGameVersion();
		if (myAnalytics.trackingID==string.Empty || myAnalytics.appName==string.Empty) return;
	}

	/// <summary>
	/// Finds or adds a MoreGamers component and keeps it disabled while its private game ID and
	/// store fields are written by reflection on the Singleton instance. It is enabled again, with
	/// OnInHouseReceived subscribed, only when MoreGamersID is set.
	/// </summary>
	public void setMoreGamers () {
		myMoreGames = FindObjectOfType<MoreGamers>();
		if (!myMoreGames) {
			myMoreGames = gameObject.AddComponent<MoreGamers>();
		}
		if (myMoreGames) myMoreGames.enabled = false;
		if (MoreGamersID==string.Empty || !myMoreGames) return;
		// Set the private fields in Moregamers
		{
			FieldInfo fi = typeof(MoreGamers).GetField ("m_moreGamersGameID", BindingFlags.Instance | BindingFlags.NonPublic);
			fi.SetValue (Singleton<MoreGamers>.Instance, MoreGamersID);
			fi = typeof(MoreGamers).GetField ("m_store", BindingFlags.Instance | BindingFlags.NonPublic);
			// A device model containing "Amazon" takes priority over the runtime platform; the
			// listed platforms map to their store value and any other gets NONE.
			if (SystemInfo.deviceModel.Contains ("Amazon")) {
				fi.SetValue (Singleton<MoreGamers>.Instance, Platform.AMAZON);
			} else {
				switch (Application.platform) {
				case RuntimePlatform.Android :
					fi.SetValue (Singleton<MoreGamers>.Instance, Platform.ANDROID);
					break;
				case RuntimePlatform.IPhonePlayer :
					fi.SetValue (Singleton<MoreGamers>.Instance, Platform.IOS);
					break;
				case RuntimePlatform.WP8Player :
					fi.SetValue (Singleton<MoreGamers>.Instance, Platform.WP8);
					break;
				default:
					fi.SetValue (Singleton<MoreGamers>.Instance, Platform.NONE);
					break;
				}
			}
		}
		MoreGamers.OnBannerReceived += OnInHouseReceived;
		myMoreGames.enabled = true;
	}
	
	void Update () {
		if (mustLoadInHouseASAP) {
			LoadInHouse (mustLoadInHouseSlot);
		}

		// With changeWebAdEvery at 30, the index advances the first frame after 30 seconds have
		// passed since the last change.
		if (Time.time-webAdTimer > changeWebAdEvery) {
			webAdTimer = Time.time;
			webAd++;
			if (webAd >= webAds.Length) webAd = 0;
		}
		
		if (!takesScreenshots) return;
		
		// Saves a screenshot every screenshotsEvery seconds, only while takesScreenshots is on.
		if (Time.time-screenshotTimer > screenshotsEvery) {
			screenshotTimer = Time.time;
			StartCoroutine (ScreenshotManager.Save("Screenshot", "MyScreenshots", false));
		}
	}

	/// <summary>
	/// Set by LoadInHouse when MoreGamers isn't ready yet, and cleared once a banner request
	/// succeeds.
	/// </summary>
	protected static bool mustLoadInHouseASAP;
	protected static int mustLoadInHouseSlot;
	
	/// <summary>
	/// fpsTimer subtracts 1 instead of resetting, so leftover time carries into the next window;
	/// the frame that closes a window is counted in the new one.
	/// </summary>
	void LateUpdate() {
		fps = overallframes / Time.time;
		
		fpsTimer += Time.deltaTime;
		if (fpsTimer > 1) {
			fpsTimer -= 1;
			framesLastSecond = framesThisSecond;
			framesThisSecond = 0;
		}
		framesThisSecond++;
		overallframes++;
	}

	/// <summary>
	/// Time an external interstitial appeared, used to report how long it stayed on screen.
	/// </summary>
	float adTime;

	/// <summary>
	/// Draws the label four times in borderColour, each with one edge of the rect moved by the
	/// scaled thickness, then once in the style's own colour on top, which gives an outline. Font
	/// size and thickness are multiplied by aspect and rounded up, e.g. thickness 2 at aspect 1.5
	/// becomes 3. Colour and size are restored afterwards because the style, by default the shared
	/// skin label, is changed in place.
	/// </summary>
	public static void borderLabel (Rect labelRect, string label, Color borderColour, uint borderThickness = 2, GUIStyle style = null) {
		if (style == null) style = GUI.skin.label;

		Color oldCol = style.normal.textColor;
		style.normal.textColor = borderColour;
		
		int oldSize = style.fontSize;
		style.fontSize = Mathf.CeilToInt (style.fontSize*aspect);

		int bT = Mathf.CeilToInt (borderThickness*aspect);

		Rect l = new Rect (labelRect);
		l.xMin += bT;
		GUI.Label (l, label, style);
		Rect r = new Rect (labelRect);
		r.xMin -= bT;
		GUI.Label (r, label, style);
		Rect t = new Rect (labelRect);
		t.yMin += bT;
		GUI.Label (t, label, style);
		Rect b = new Rect (labelRect);
		b.yMin -= bT;
		GUI.Label (b, label, style);
			
		style.normal.textColor = oldCol;
		
		GUI.Label (labelRect, label, style);

		style.fontSize = oldSize;
	}

	public static string appStoreLink () {
		return string.Empty;
	}

	public static void moreGames () {
		
		string link = "http://www.torvato.com";
	
		// The category gets the game name in parentheses when Game is set, e.g. "(Pool)
		// MoreGames"; the value is level, or the loaded scene index while level is -1.
		Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "MoreGames", "Clicked", link, level<0? Application.loadedLevel : level);

		Application.OpenURL (link);

	}

	public static void moreApps () {
		API.GoToMore ();
	}
	
	/// <summary>
	/// Draws the current rotating web ad with an invisible button over it that opens more apps. The
	/// border rect grows by bThick on every side, e.g. a width of 364 against a 728-wide defaultAd
	/// gives ratio 0.5, so a thickness of 15 becomes 7.
	/// </summary>
	static void drawDefaultAd (Rect r) {
		GUI.DrawTexture (r, myInstance.webAds[myInstance.webAd]);
		if (GUI.Button (r,string.Empty, GUIStyle.none)) {
			moreApps ();
		}
		if (myInstance.adBorder) {
			float ratio = r.width/myInstance.defaultAd.width;
			int bThick = (int)(myInstance.adBorderThickness * ratio);
			Rect bRect = new Rect (r.xMin-bThick, r.yMin-bThick, r.width+2*bThick, r.height+2*bThick);
			GUI.DrawTexture (bRect, myInstance.adBorder);
		}
	}
	
	/// <summary>
	/// Falls back to the default ad until an in-house banner with a non-empty click URL has
	/// arrived. The caller passes the returned flag back each frame, so AdShown is sent once per
	/// showing rather than on every OnGUI call; a click sends AdClicked and opens the banner's URL.
	/// </summary>
	public static bool drawInHouseAd (Rect r, bool hasBeenShownBefore) {
		if (!hasInHouseAd || adInfo == null || adInfo.ClickURL == string.Empty) {
			drawDefaultAd (r);
			return hasBeenShownBefore;
		}
		GUI.DrawTexture (r, adInfo.Image);
		if (myInstance.adBorder) {
			float ratio = r.width/myInstance.defaultAd.width;
			int bThick = (int)(myInstance.adBorderThickness * ratio);
			Rect bRect = new Rect (r.xMin-bThick, r.yMin-bThick, r.width+2*bThick, r.height+2*bThick);
			GUI.DrawTexture (bRect, myInstance.adBorder);
		}
		if (!hasBeenShownBefore) {
			Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "InternalAds", "AdShown", adInfo.ClickURL, level<0? Application.loadedLevel : level);
			hasBeenShownBefore = true;
		}
		if (GUI.Button (r, string.Empty, GUIStyle.none)) {
			Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "InternalAds", "AdClicked", adInfo.ClickURL, level<0? Application.loadedLevel : level);
			Application.OpenURL (adInfo.ClickURL);
		}
		return hasBeenShownBefore;
	}
	

	public static void LoadInHouse (int slot = 1) {
		{
			// Reads MoreGamers' private static instanceCreated flag by reflection; until it is
			// true the request is remembered and retried from Update.
			FieldInfo fi = typeof(MoreGamers).GetField ("instanceCreated", BindingFlags.Static | BindingFlags.NonPublic);
			bool instanceCreated = (bool)fi.GetValue (null);
			if (instanceCreated) {
				Singleton<MoreGamers>.Instance.banner (global::MG.Enums.BannerSize.NORMAL);
				mustLoadInHouseASAP = false;
			} else {
				mustLoadInHouseASAP = true;
				mustLoadInHouseSlot = slot;
			}
		}
	}

	/// <summary>
	/// Coroutine that waits frame by frame for myInstance, then requests an in-house banner and
	/// ignores any exception.
	/// </summary>
	public static IEnumerator LoadInterstitial (int slot = 1) {
		while (!myInstance) yield return null;
		print ("Trying to load ads...");
		try {
			LoadInHouse (slot);
		}
		catch {}
	}
	
	/// <summary>
	/// Shows no ad itself; it only runs OnAdExit when a handler is set, so callers carry on as if
	/// an ad had closed.
	/// </summary>
	public static void ShowInterstitial () {
		if (myInstance.OnAdExit!=null) myInstance.OnAdExit ();
		else return;
	}
	
	// Ad Mob Hooks. Delete if you're not using it or it gives you errors
	public static void OnPresentInterstitial () {
		// Records when the ad appeared and freezes gameplay with timeScale 0;
		// OnDismissScreenInterstitial sets it back to 1 and then runs OnAdExit.
		if (Analytics.gua != null) Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "ExternalAds", "AdShown", Time.time.ToString ("F2"), level<0? Application.loadedLevel : level);
		myInstance.adTime = Time.time;
		Time.timeScale = 0f;
	}
	
	public static void OnDismissScreenInterstitial () {
		if (Analytics.gua != null) Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "ExternalAds", "AdDismissed", (Time.time-myInstance.adTime).ToString("F2"), level<0? Application.loadedLevel : level);
		Time.timeScale = 1f;
		if (myInstance.OnAdExit != null) myInstance.OnAdExit ();
	}
	
	public static void OnLeaveApplicationInterstitial () {
		if (Analytics.gua != null) Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "ExternalAds", "AdClicked", null, level<0? Application.loadedLevel : level);
	}
	
	/// <summary>
	/// Sends the failure position as the event label.
	/// </summary>
	public static void OnPlayerFailed (Vector3 where) {
		if (Analytics.gua!=null) Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "Player", "Failed", where.ToString (), level<0? Application.loadedLevel : level);
	}
	
	public void OnApplicationQuit () {
		if (Analytics.gua!=null) Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "Player", "QuitsApp", Application.loadedLevelName, -1);
	}
	/// <summary>
	/// Only pauses are logged; resuming calls this with false and sends nothing.
	/// </summary>
	public void OnApplicationPause (bool paused) {
		if (paused && Analytics.gua!=null) Analytics.gua.sendEventHit ((myInstance.Game!=string.Empty? "(" + myInstance.Game + ") ": string.Empty) + "Player", "PausesApp", Application.loadedLevelName, -1);
	}

	/// <summary>
	/// Static MoreGamers callback; later banners replace adInfo, and drawInHouseAd shows the newest
	/// one.
	/// </summary>
	public static void OnInHouseReceived (System.Object sender, EventBannerArgs args) {
		print ("Global says In House Received");
		hasInHouseAd = true;
		adInfo = args;

	}

	public static void OnInterstitialReceived () {
		hasInterstitial = true;
	}

	/// <summary>
	/// Returns the given texture itself, or null when it is missing; no copy is made.
	/// </summary>
	public static Texture2D clone (Texture2D tex) {
		if (!tex) return null;
		return tex;
	}

	public enum Where {
		Left,
		Right
	}

	/// <summary>
	/// Moves what horizontally by the gap between basedOn's renderer bounds and the screen edge
	/// seen by the main camera, so that bound lines up with the edge. basedOn defaults to what, and
	/// nothing moves without a Renderer. E.g. a left edge at world x -5 and a bounds min of -4 move
	/// what by -1.
	/// </summary>
	public static void moveToEdge(GameObject what, Where edge, GameObject basedOn) {

		if (basedOn == null) {
			basedOn = what;
		}
		
		if (!basedOn.GetComponent<Renderer>()) return;
		
		Bounds otherBounds = basedOn.GetComponent<Renderer>().bounds;
		
		switch (edge) {
			
		case Where.Left:
			what.transform.position = new Vector3(what.transform.position.x + (Camera.main.ScreenToWorldPoint(Vector3.zero).x - otherBounds.min.x), what.transform.position.y, what.transform.position.z);
			break;
			
		case Where.Right:
			what.transform.position = new Vector3(what.transform.position.x + (Camera.main.ScreenToWorldPoint(new Vector3(Screen.width,0,0)).x - otherBounds.max.x), what.transform.position.y, what.transform.position.z);
			break;
			
		default:
			break;
		}
	}

	/// <summary>
	/// Shows framesLastSecond in a full-width strip 50*aspect high along the bottom of the screen.
	/// </summary>
	public void OnGUI () {
		if (!showFPS) return;
		borderLabel (new Rect (0,Screen.height-50*aspect,Screen.width, 50*aspect), framesLastSecond.ToString (), Color.black, 1, FPSskin!=null? FPSskin.label : null);
	}

	/// <summary>
	/// Looks up any Global in the scene rather than this one; it returns the override when one is
	/// set and an empty string otherwise.
	/// </summary>
	public string getGameVersion () {
		Global global = FindObjectOfType <Global > ();
		if (!global) return string.Empty;
		if (global.GameVersionOverride!=string.Empty) return global.GameVersionOverride;
		return string.Empty;
	}

	public static void ShowVideoAd () {
		myInstance.VideoAd ();
	}

	public void VideoAd () {

		if (!hasVideoAd) return;
	}

}
