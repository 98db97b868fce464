/*
 * Shows an ad on a UI Image: once both singletons exist, it subscribes to banner events, requests
 * a large banner and shows the current ad or the default ad. New banners replace the sprite, and
 * clicks open the ad link or the more-games page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MG.Enums;
using MG.Events;
using System.Collections.Generic;
using MG;
public class MGAdButton : MonoBehaviour
{
    [SerializeField]
    protected Image AdvertTexture;
    private string adURL = string.Empty;

    void OnEnable()
    {
        StartCoroutine("Enable");
    }

    IEnumerator Enable()
    {
        while (Global.myInstance == null)
            yield return null;
        while (MoreGamers.Instance == null)
            yield return null;
        Debug.Log("Enabling MG ad");
        MoreGamers.OnBannerReceived += OnBannerReceivedHandler;
        MoreGamers.Instance.banner(BannerSize.large);
        if (AdvertTexture == null)
            AdvertTexture = GetComponent<Image>();
        StartCoroutine(Global.LoadInterstitial(1));
        if (Global.myInstance != null)
        {
            Texture2D adImage = Global.getAdInfo() != null ? Global.getAdInfo().Image : Global.myInstance.defaultAd;
            // The pivot is at the bottom-left corner at 0.25 pixels per unit, so an image 100
            // pixels wide spans 400 units.
            AdvertTexture.sprite = Sprite.Create(adImage,
                new Rect(0, 0, adImage.width, adImage.height),
                new Vector2(0, 0),
                0.25f);
            adURL = (Global.getAdInfo() != null ? Global.getAdInfo().ClickURL : string.Empty);
        }
    }

    void OnDisable()
    {
        // Unsubscribing stops the static event from calling back into this disabled object.
        MoreGamers.OnBannerReceived -= OnBannerReceivedHandler;
    }

    private void OnBannerReceivedHandler(object sender, EventBannerArgs args)
    {
        // this != null uses Unity's destroyed-object check; the name test limits the handler to
        // the object called MG Ad.
        if (this != null && this.gameObject.name == "MG Ad")
        {
            adURL = args.ClickURL;
            // A view is only reported for a banner other than the built-in default.
            bool imageChanged = args.Image != Global.myInstance.defaultAd;

            AdvertTexture.sprite = Sprite.Create(args.Image,
                                new Rect(0, 0, args.Image.width, args.Image.height),
                                new Vector2(0, 0),
                                0.25f);
            if (imageChanged)
            {
                print("Has not been shown before");
                // The last argument is Global.level when it is at least 1, else the loaded scene
                // index plus Global.level.
                Analytics.gua.sendEventHit((Global.myInstance.Game != string.Empty ? "(" + Global.myInstance.Game + ") " : string.Empty) + "InternalAds", "AdShown", adURL, Global.level < 1 ? ((Application.loadedLevel + Global.level)) : Global.level);
            }

        }
    }

    public void AdClicked()
    {
        StartCoroutine(Global.LoadInterstitial(1));
        if (Global.getAdInfo() != null)
        {
            Application.OpenURL(Global.getAdInfo().ClickURL);
            Analytics.gua.sendEventHit((Global.myInstance.Game != string.Empty ? "(" + Global.myInstance.Game + ") " : string.Empty) + "InternalAds", "AdClicked", adURL, Global.level < 1 ? ((Application.loadedLevel + Global.level)) : Global.level);

        }
        else
            Global.moreGames();
    }

}
