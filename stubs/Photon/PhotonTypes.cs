// Stand-ins for the networking client's player, room, view and callback-pump types.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum ViewSynchronization { Off, Unreliable }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;

    public PhotonPlayer(int id, string name) { ID = id; this.name = name; }

    public override string ToString() => "#" + ID.ToString("00") + " '" + name + "'";
}

public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public int maxPlayers;  // 0: no limit
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomInfo
{
    internal int count, max;
    public string name { get; }
    public bool open { get; }
    public bool visible { get; }
    public Hashtable customProperties { get; } = new Hashtable();

    internal RoomInfo(string name, int max, bool open, bool visible)
    {
        this.name = name; this.max = max; this.open = open; this.visible = visible;
    }

    public virtual int playerCount => count;

    // Setting it on the joined room tells the relay (random join then honours it).
    public int maxPlayers
    {
        get => max;
        set
        {
            max = value;
            if (this == PhotonNetwork.room) PhotonNetwork.SendMaxPlayers(value);
        }
    }

    public override string ToString() =>
        "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + max + " players.";
}

public class Room : RoomInfo
{
    internal readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();

    internal Room(string name, int max, bool open, bool visible) : base(name, max, open, visible) { }

    public override int playerCount => players.Count;

    // Merged here at once and on the relay, which sends OnPhotonCustomRoomPropertiesChanged to
    // everyone in the room (sender too). A null value removes the key.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        var changed = new Hashtable();
        changed.Merge(propertiesToSet);
        Apply(changed);
        PhotonNetwork.SetRoomProperties(changed);
    }

    internal void Apply(Hashtable changed)
    {
        foreach (System.Collections.DictionaryEntry e in changed)
            if (e.Value == null) customProperties.Remove(e.Key);
            else customProperties[e.Key] = e.Value;
    }
}

public class PhotonStream
{
    public bool isWriting { get; internal set; }
}

public struct PhotonMessageInfo { }

public class PhotonView : MonoBehaviour
{
    static readonly List<PhotonView> views = new List<PhotonView>();
    int id;

    public ViewSynchronization synchronization;

    // Views are found by this number on the receiving side, active or not.
    public int viewID
    {
        get => id;
        set
        {
            id = value;
            if (!views.Contains(this)) views.Add(this);
            PhotonHandler.Ensure();
        }
    }

    // All runs here at once too; Others/OthersBuffered only on the other side; ...Buffered is kept
    // by the relay for players who join later, until RemoveRPCs.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
        PhotonNetwork.RPC(this, methodName, target, parameters);

    internal static PhotonView Find(int viewID)
    {
        views.RemoveAll(v => v == null);
        return views.Find(v => v.id == viewID);
    }

    void OnDestroy() => views.Remove(this);
}

// The callback pump: one component on a hidden object kept across scene loads, made on first use
// (and again after the engine is reset, which also resets the client).
public class PhotonHandler : MonoBehaviour
{
    static PhotonHandler instance;
    static bool made;

    public static CloudRegionCode BestRegionCodeInPreferences { get; set; } = CloudRegionCode.none;

    internal static void Ensure()
    {
        if (instance != null) return;
        if (made) PhotonNetwork.ResetWorld();
        made = true;
        var go = new GameObject("PhotonMono");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<PhotonHandler>();
    }

    void Update() => PhotonNetwork.Pump();
}
