// Stand-in for the branding / sign-in SDK (API in namespace FOG2, APIMode, ShopButton): nobody
// signs in (every player is a guest) and links are opened through Application.OpenURL.
// This folder is compiled into the game's assembly (see src/Assembly-CSharp.csproj), not into
// Plugins.dll, because the API hands out the game's own FOGUser class.
using System;
using UnityEngine;

public enum APIMode { Live }

public class ShopButton
{
    public Texture buttonTex;
    public string buttonURL;
    public bool showButton;

    public ShopButton(Texture tex, string url, bool show)
    {
        buttonTex = tex;
        buttonURL = url;
        showButton = show;
    }
}

namespace FOG2
{
    public static class API
    {
        const string Site = "https://fog.example/";  // placeholder address

        public static APIMode apiMode;
        public static double customID;
        public static bool customDebug;
        public static FOGUser user;
        static string gameName = string.Empty;

        public static void Initialise(string appId, string appKey, string uniqueGameId, Action<bool> callback)
        {
            user = new FOGUser { userId = customID, userName = "Guest" };
            callback?.Invoke(true);
        }

        public static void setGameName(string name) => gameName = name ?? string.Empty;

        public static void GetUser(double userId, Action<FOGUser> callback) =>
            callback?.Invoke(new FOGUser { userId = userId, userName = "Guest" });

        public static void GoToURL(string url) => Application.OpenURL(url);
        public static void GoToExternalURL(string url) => Application.OpenURL(url);
        public static void GoToFOG() => Application.OpenURL(Site + Uri.EscapeDataString(gameName));
        public static void GoToMore() => Application.OpenURL(Site + "more");
    }
}
