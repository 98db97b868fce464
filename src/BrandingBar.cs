/*
 * Draws a bar along the bottom of the window with Unity's immediate-mode GUI. The bar has a
 * scrolling gradient, an animated logo, a more-games button and a row of store icons. Start
 * configures and initialises FOG2.API, then loads the textures and builds the store buttons that
 * OnGUI reads on every GUI event. Awake keeps one instance alive across scene loads and enlarges
 * the window for the first one. A successful initialisation comes back through loginUser, which
 * may fetch the user and store it on FOG2.API through onGetUser.
 */
using UnityEngine;

public class BrandingBar : MonoBehaviour
{
	[SerializeField]
	private APIMode apiMode;

	string applicationID = "YOUR_APPLICATION_ID";

	string applicationKey = "YOUR_APPLICATION_KEY";


	[SerializeField]
	double debugUserID;

	[SerializeField]
	bool debug = false;

	[SerializeField]
	string uniqueGameId = string.Empty;

	[SerializeField]
	private string gameName = "game-clone-x";
	
	[SerializeField]
	private bool showGradiantBar = true; // display branding bar?
	
	private bool resizeScreen = true; // adjust screen size so bar is inside game window?

	[SerializeField]
	private string moreGamesURL = "http://www.torvato.com";
	
	[SerializeField]
	private string googleMoreGames = string.Empty;
	
	[SerializeField]
	private string iOSMoreGames = string.Empty;
	
	[SerializeField]
	private string amazonMoreGames = "m";
	
	[SerializeField]
	private string windowsMoreGames = string.Empty;

	[SerializeField]
	private bool getUserOnLoad = false;

	[SerializeField]
	bool showIOS = false; // show / hide iOS

	[SerializeField]
	bool showAndroid = false; // show / hide Android
	
	[SerializeField]
	bool showAmazon = false; // show / hide Amazon
	
	[SerializeField]
	bool showWindows = false; // Show / hide Windows

	[SerializeField]
	bool ShowAvatar = false; // Show / hide Avatar button
	
	/// <summary>
	/// loadButtons replaces this with four entries built from the store URL and show fields, so
	/// entries set in the Inspector are not kept.
	/// </summary>
	[SerializeField]
	private ShopButton[] buttonList;

	[SerializeField]
	int IconSize = 50;

	[SerializeField]
	int IconSpacing = 5;

	private Texture _overlay;
	private Texture _miniLogo;
	private Texture _moreGamesButton;
	private int _gradiantScroll = 0;
	private Texture2D gradiantTex;
	private Texture2D blankTex;
	private GUISkin customSkin;
	private Texture miniLogo;
	private int maxOverlay = 670;

	private int column = 0;
	private int row = 13;
	
	private int counter = 0;
	private Rect miniLogoRect;
	private Texture _stripe;
	
	private Texture androidLogo;
	private Texture windowsLogo;
	private Texture iosLogo;
	private Texture amazonLogo;

	
	/// <summary>
	/// Bar height in pixels; its ratio to the 50-pixel base scales the logo and more-games button,
	/// e.g. 75 gives a ratio of 1.5.
	/// </summary>
	[SerializeField]
	private float gradientBarHeight = 50;
	private float gradientBarBaseHeight = 50;
	float gradientBarRatio;

	Texture avatar;

	void Start() {

		// Must run before miniLogoRect is built, since that rectangle is scaled by the ratio; at
		// ratio 1 the logo sits 5 pixels from the left in the bottom 45 pixels.
		gradientBarRatio = gradientBarHeight / gradientBarBaseHeight;
		miniLogoRect =  new Rect(5 * gradientBarRatio, Screen.height - 45 * gradientBarRatio, 64 * gradientBarRatio, 45 * gradientBarRatio);

		Debug.Log("Branding Bar: Initialising API");

		FOG2.API.apiMode = apiMode;
		// loginUser is passed as the callback that receives whether initialisation succeeded.
		FOG2.API.Initialise(applicationID, applicationKey, uniqueGameId, loginUser);
		FOG2.API.setGameName(gameName);

		FOG2.API.customID = debugUserID;
		FOG2.API.customDebug = debug;

		loadAssets();
		loadButtons();
	}

	/// <summary>
	/// Requests the current user's record only on success with getUserOnLoad set; onGetUser then
	/// replaces FOG2.API.user with the result.
	/// </summary>
	void loginUser(bool success)
	{
		if(success)
		{
			if(getUserOnLoad)
			{
				Debug.Log("Branding Bar: API Initialised, loading user");
				FOG2.API.GetUser(FOG2.API.user.userId, onGetUser);
			}
			else
			{
				Debug.Log("Branding Bar: API Initialised, skipping load user");
			}
		}
		else
		{
			Debug.Log("Branding Bar: API Initialisation failed");
		}
	}
	
	public void onGetUser(FOGUser user)
	{
		FOG2.API.user = user;
	}

	private static bool isCreated = false;
	void Awake()
	{
		// isCreated is static, so any later copy destroys itself, and only the first copy resizes
		// the window.
		if (isCreated) 
		{
			Destroy(gameObject);
		} 
		else if(resizeScreen)
		{
			// Grows the window, in windowed mode, by the bar height so the bar does not cover the
			// game area.
			Screen.SetResolution(Screen.width, Screen.height + (int)gradientBarHeight, false);
		}	
		
		isCreated = true;
		DontDestroyOnLoad(gameObject);
	}
	
	void OnGUI()
	{ 
		GUI.depth = 0; 
		if(!showGradiantBar) return;

		GUI.skin = customSkin;
		GUI.depth = 0;
		
		// Without these backgrounds the buttons below draw nothing visible, so each GUI.Button
		// over a drawn texture acts only as a click area for that texture.
		GUI.skin.textArea.normal.background = null;
		GUI.skin.textArea.active.background = null;
		GUI.skin.button.normal.background = null;
		GUI.skin.button.active.background = null;
		GUI.skin.button.hover.background = null;
		
		// The solid strip is drawn first so it shows behind the scrolling gradient; the stripe
		// goes on top with texture coordinates 100 units wide.
		GUI.DrawTexture(new Rect(0, Screen.height - gradientBarHeight, 7388, gradientBarHeight), blankTex);
		GUI.DrawTexture(new Rect(_gradiantScroll, Screen.height - gradientBarHeight, 7388, gradientBarHeight), gradiantTex);
		GUI.DrawTextureWithTexCoords(new Rect(0, Screen.height - gradientBarHeight, 7388, gradientBarHeight), _stripe, new Rect(0,0,100,1));
		
		// Moves the gradient one pixel left per OnGUI call, which Unity may make several times a
		// frame, and wraps to 0 after 7388 steps, the drawn width.
		_gradiantScroll --;
		if(_gradiantScroll == -7388) 
		{
			_gradiantScroll = 0;
		}

		if(Screen.width > maxOverlay)
		{
			maxOverlay = Screen.width;
		}

		Rect shopButton = new Rect(Screen.width - 155 * gradientBarRatio, Screen.height - gradientBarHeight, 155 * gradientBarRatio, 50 * gradientBarRatio);
		
		GUI.DrawTexture(shopButton ,_moreGamesButton);
		if(GUI.Button(shopButton ,string.Empty))
		{
			FOG2.API.GoToURL(moreGamesURL);
			Debug.Log("Branding Bar: Opening " + moreGamesURL);
		}
		
		// Every 9 calls the row steps down by one until it reaches 0; the counter then runs on,
		// and at 200 the row restarts at 12.
		counter ++;
		if(counter == 9)
		{
			if(row >0) 
			{
				row --;	
				counter = 0;	
			} 
		}
		
		else if(counter >= 200)
		{
			row = 12; counter = 0;
		}
		
		// Each frame is 0.076923 of the texture tall, so rows 0 to 12 pick one of 13 bands, and
		// column 0 takes the left 0.45 of the width.
		GUI.DrawTextureWithTexCoords(miniLogoRect, miniLogo, new Rect(0.5f * column,0.076923f * row, .45f ,0.076923f)	, true);
		
		Event e = Event.current;
		// The logo has no GUI.Button, so clicks on it are read from the raw mouse-down event.
		if (e.type == EventType.mouseDown)
		{
			if(miniLogoRect.Contains(e.mousePosition))
			{
				FOG2.API.GoToFOG();
			}
		}
		
		
		Rect pos;
		int buttonCounter = 0;
		int startX = 70;

		int offsetX = IconSize + IconSpacing;

		// Showing the avatar moves the store icons from x 70 to x 220, past its image.
		if(ShowAvatar)
		{
			GUI.DrawTexture(new Rect(startX, Screen.height - gradientBarHeight, 150 * gradientBarRatio, 50 * gradientBarRatio), avatar);
			startX = 220;
		}

		// Only visible buttons advance buttonCounter, so hidden stores leave no gaps: with size 50
		// and spacing 5 the icons sit at x 70, 125 and 180.
		for(int i = 0; i < buttonList.Length; i++)
		{
			if(buttonList[i].showButton)
			{
				pos = new Rect(startX + offsetX * buttonCounter, Screen.height - IconSize, IconSize, IconSize);
				GUI.DrawTexture(pos, buttonList[i].buttonTex);
				
				if(GUI.Button(pos, string.Empty))
				{
					FOG2.API.GoToExternalURL(buttonList[i].buttonURL);
				}
				
				buttonCounter ++;
			}
		}
	}
	
	private void loadAssets()
	{ 
		_stripe = (Texture)Resources.Load("GradStripe");
		_moreGamesButton = (Texture)Resources.Load("moreGames");
		_overlay = (Texture)Resources.Load("overlay");
		_miniLogo = (Texture)Resources.Load("miniLogo_Sprite");
		customSkin = (GUISkin)Resources.Load("GradientStyle");
		
		miniLogo = (Texture)Resources.Load("miniLogo_Sprite");
		
		// Bilinear filtering blends neighbouring pixels, and Repeat wrapping lets the texture tile
		// along the bar.
		gradiantTex = new Texture2D(10,1);
		gradiantTex.SetPixel(1,1,new Color(152/255f,00,00));
		gradiantTex.SetPixel(2,1,new Color(255/255f,153/255f,00));
		gradiantTex.SetPixel(3,1,new Color(255/255f,204/255f,00));
		gradiantTex.SetPixel(4,1,new Color(153/255f,204/255f,00));
		gradiantTex.SetPixel(5,1,new Color(000,153/255f,255/255f));
		gradiantTex.SetPixel(6,1,new Color(000,000,204/255f));
		gradiantTex.SetPixel(7,1,new Color(102/255f,000,153/255f));
		gradiantTex.SetPixel(8,1,new Color(152/255f,000,000));
		gradiantTex.SetPixel(9,1,new Color(152/255f,000,000));
		gradiantTex.SetPixel(10,1,new Color(152/255f,000,000));
		gradiantTex.filterMode = FilterMode.Bilinear;
		gradiantTex.wrapMode = TextureWrapMode.Repeat;
		gradiantTex.Apply();
		
		blankTex = new Texture2D(1,1);
		blankTex.SetPixel(1,1,new Color(152/255f,000,000));
		blankTex.wrapMode = TextureWrapMode.Repeat;
		blankTex.Apply();
		
	}
	
	private void loadButtons()
	{
		androidLogo = (Texture)Resources.Load("Playstore_ico");
		windowsLogo = (Texture)Resources.Load("Winstore_ico");
		iosLogo = (Texture)Resources.Load("Appstore_ico");
		amazonLogo = (Texture)Resources.Load("Amazon_ico");
		avatar = (Texture)Resources.Load("Getit_ico");

		// This order, Android, iOS, Amazon and Windows, sets the left-to-right order of the icons
		// in OnGUI.
		buttonList = new ShopButton[4];
		buttonList[0] = new ShopButton(androidLogo, googleMoreGames, showAndroid);
		buttonList[1] = new ShopButton(iosLogo, iOSMoreGames, showIOS);
		buttonList[2] = new ShopButton(amazonLogo, amazonMoreGames, showAmazon);
		buttonList[3] = new ShopButton(windowsLogo, windowsMoreGames, showWindows);
	}
}
