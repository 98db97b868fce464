// Stand-in for the in-house ad SDK (namespace MG): no ad server; banner() hands back a blank
// texture of the banner's size and a made-up placeholder click address at once.
using System;
using UnityEngine;
using MG.Enums;
using MG.Events;

namespace MG.Enums
{
    public enum BannerSize { NORMAL, large }
    public enum Platform { NONE, ANDROID, IOS, AMAZON, WP8 }
}

namespace MG.Events
{
    public class EventBannerArgs : EventArgs
    {
        public Texture2D Image;
        public string ClickURL;
    }
}

namespace MG
{
    // The one T: the first that woke, else one found in the scene (null while there is none).
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>();
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null) instance = this as T;
        }
    }

    public class MoreGamers : Singleton<MoreGamers>
    {
        static bool instanceCreated;              // read by the game through reflection
        string m_moreGamersGameID = string.Empty; // set by the game through reflection
        Platform m_store = Platform.NONE;         // set by the game through reflection

        public static event EventHandler<EventBannerArgs> OnBannerReceived;

        protected override void Awake()
        {
            base.Awake();
            instanceCreated = true;
        }

        public void banner(BannerSize size)
        {
            var args = new EventBannerArgs
            {
                Image = size == BannerSize.NORMAL ? new Texture2D(320, 50) : new Texture2D(728, 90),
                ClickURL = "https://moregames.example/" + m_store.ToString().ToLowerInvariant() + "/" + Uri.EscapeDataString(m_moreGamersGameID ?? string.Empty),
            };
            OnBannerReceived?.Invoke(this, args);
        }
    }
}
