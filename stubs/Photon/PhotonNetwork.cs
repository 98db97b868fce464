// Stand-in for the networking client's static entry point (PhotonNetwork). It talks to the
// loopback relay in stubs/PhotonServer (address from the setting PHOTON_SERVER = host:port) with
// one JSON object per line, or keeps a local room in offline mode. A background thread reads the
// connection and queues what arrives; PhotonHandler.Update (main thread) applies it and sends the
// callbacks (OnJoinedLobby, OnJoinedRoom, ...) to the active MonoBehaviours.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PeerState { PeerCreated, Connecting, Connected, JoinedLobby, Joining, Joined, Leaving, Disconnected }
public enum DisconnectCause { ExceptionOnConnect }
public enum CloudRegionCode { none }
/// <summary>
/// Only three targets exist here. PUN also has MasterClient, AllBuffered, AllViaServer and
/// AllBufferedViaServer.
/// </summary>
public enum PhotonTargets { All, Others, OthersBuffered }

public class NetworkingPeer
{
    public string ServerAddress { get; internal set; } = string.Empty;
}

public static class PhotonNetwork
{
    public static bool automaticallySyncScene;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static readonly PhotonPlayer player = new PhotonPlayer(-1, string.Empty);

    static PeerState state = PeerState.PeerCreated;
    static bool offline;
    static Room current;
    static RoomInfo[] roomList = new RoomInfo[0];
    static int pendingLeaves;       // leaves the relay has not confirmed yet: room messages until then are stale
    static float failedAt = -1;     // game time of the last failed connect (retries wait a second)

    // Network items carry the generation of their connection; Disconnect starts a new one, so
    // whatever the old connection still had queued is dropped. Local callbacks use -1 (always run).
    static readonly object sync = new object();
    static volatile int gen;
    static TcpClient conn;
    static StreamWriter writer;
    static readonly ConcurrentQueue<(int gen, Action act)> queue = new ConcurrentQueue<(int, Action)>();

    public static PeerState connectionStateDetailed => state;
    public static bool connecting => state == PeerState.Connecting;
    public static bool connected => offline || state >= PeerState.Connected && state <= PeerState.Leaving;
    public static bool connectedAndReady => offline || state == PeerState.Connected || state == PeerState.JoinedLobby || state == PeerState.Joined;
    public static bool insideLobby => !offline && state == PeerState.JoinedLobby;
    public static bool inRoom => current != null;
    public static Room room => current;
    public static bool isMasterClient => offline || masterClient == player;
    public static PhotonPlayer masterClient => current == null ? null : current.players.Values.OrderBy(p => p.ID).FirstOrDefault();
    static bool online => !offline && current != null && pendingLeaves == 0 && writer != null;

    public static string playerName
    {
        get => player.name;
        set
        {
            if (player.name == value) return;
            player.name = value;
            Send(new JsonObject { ["op"] = "name", ["name"] = value });
        }
    }

    // true gives a local room with no server: CreateRoom and JoinRandomRoom then work at once.
    public static bool offlineMode
    {
        get => offline;
        set
        {
            PhotonHandler.Ensure();
            if (value == offline) return;
            if (value && connected)
            {
                Debug.LogError("Offline mode can't be set while connected");
                return;
            }
            if (value && connecting) Close();   // gives up the connection attempt
            offline = value;
            current = null;
            state = value ? PeerState.Connected : PeerState.Disconnected;
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        PhotonHandler.Ensure();
        if (offline || (state != PeerState.PeerCreated && state != PeerState.Disconnected)) return false;
        if (failedAt >= 0 && Time.time >= failedAt && Time.time - failedAt < 1f) return false;
        // The relay address comes from the PHOTON_SERVER environment variable as host:port. PUN
        // instead takes the address from the project's server settings and connects to Photon's
        // servers.
        string address = Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? string.Empty;
        networkingPeer.ServerAddress = address;
        state = PeerState.Connecting;
        int g = gen, colon = address.LastIndexOf(':');
        if (colon <= 0 || !int.TryParse(address.Substring(colon + 1), out int port))
        {
            Post(g, ConnectFailed);
            return true;
        }
        string host = address.Substring(0, colon), name = player.name;
        new Thread(() => Run(host, port, g, name)) { IsBackground = true, Name = "relay reader" }.Start();
        return true;
    }

    // Connects, says hello, then queues every line that arrives until the connection ends.
    static void Run(string host, int port, int g, string name)
    {
        var tcp = new TcpClient { NoDelay = true };
        try
        {
            tcp.Connect(host, port);
            lock (sync)
            {
                if (g != gen) { tcp.Close(); return; }
                conn = tcp;
                writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                writer.WriteLine(new JsonObject { ["op"] = "hello", ["name"] = name }.ToJsonString());
            }
        }
        catch (Exception)
        {
            tcp.Close();
            Post(g, ConnectFailed);
            return;
        }
        try
        {
            var reader = new StreamReader(tcp.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var m = JsonNode.Parse(line).AsObject();
                Post(g, () => Handle(m));
            }
        }
        catch (Exception) { }
        lock (sync)
        {
            if (g != gen) return;   // closed on purpose
            conn = null;
            writer = null;
        }
        tcp.Close();
        Post(g, () =>
        {
            Drop();
            Dispatch("OnConnectionFail");
            Dispatch("OnDisconnectedFromPhoton");
        });
    }

    static void ConnectFailed()
    {
        state = PeerState.Disconnected;
        failedAt = Time.time;
        Dispatch("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
    }

    static void Drop()
    {
        state = PeerState.Disconnected;
        current = null;
        pendingLeaves = 0;
    }

    // Leaves the room too (the others see OnPhotonPlayerDisconnected); sends OnDisconnectedFromPhoton.
    public static void Disconnect()
    {
        PhotonHandler.Ensure();
        if (offline) offline = false;
        else if (state == PeerState.PeerCreated || state == PeerState.Disconnected) return;
        else Close();
        Drop();
        Post(-1, () => Dispatch("OnDisconnectedFromPhoton"));
    }

    static void Close()
    {
        lock (sync)
        {
            gen++;
            conn?.Close();
            conn = null;
            writer = null;
        }
    }

    // Called when the pump object is made again after the engine was reset: a fresh start.
    internal static void ResetWorld()
    {
        Close();
        queue.Clear();
        Drop();
        state = PeerState.PeerCreated;
        offline = false;
        roomList = new RoomInfo[0];
        failedAt = -1;
        player.ID = -1;
    }

    public static bool JoinRandomRoom()
    {
        PhotonHandler.Ensure();
        if (offline) return EnterOfflineRoom("offline room", null);
        if (!Ready("JoinRandomRoom")) return false;
        state = PeerState.Joining;
        Send(new JsonObject { ["op"] = "joinRandom" });
        return true;
    }

    // Online the relay names the room (the game passes no name).
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        PhotonHandler.Ensure();
        roomOptions = roomOptions ?? new RoomOptions();
        if (offline) return EnterOfflineRoom(string.IsNullOrEmpty(roomName) ? "offline room" : roomName, roomOptions);
        if (!Ready("CreateRoom")) return false;
        state = PeerState.Joining;
        // This stub sends no room name and no lobby, so the relay names the room and typedLobby is
        // ignored. PUN asks for a room with the given name and lets the server pick one only when
        // the name is null or empty.
        Send(new JsonObject
        {
            ["op"] = "create", ["max"] = roomOptions.maxPlayers,
            ["open"] = roomOptions.isOpen, ["visible"] = roomOptions.isVisible
        });
        return true;
    }

    static bool Ready(string what)
    {
        if (state == PeerState.JoinedLobby || state == PeerState.Connected || state == PeerState.Leaving) return true;
        Debug.Log(what + " ignored: the client is not ready (" + state + ")");
        return false;
    }

    static bool EnterOfflineRoom(string name, RoomOptions options)
    {
        if (current != null) return false;
        player.ID = 1;
        current = new Room(name, options == null ? 0 : options.maxPlayers, options == null || options.isOpen, options == null || options.isVisible);
        current.players[1] = player;
        state = PeerState.Joined;
        Post(-1, () => Dispatch("OnCreatedRoom"));
        Post(-1, () => Dispatch("OnJoinedRoom"));
        return true;
    }

    // OnLeftRoom comes at once; the relay's confirmation then brings this client back to the lobby.
    public static bool LeaveRoom()
    {
        PhotonHandler.Ensure();
        if (current == null) return false;
        current = null;
        if (offline) state = PeerState.Connected;
        else
        {
            pendingLeaves++;
            state = PeerState.Leaving;
            Send(new JsonObject { ["op"] = "leave" });
        }
        Post(-1, () => Dispatch("OnLeftRoom"));
        return true;
    }

    public static RoomInfo[] GetRoomList() => (RoomInfo[])roomList.Clone();

    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
        if (targetPlayer != null && online) Send(new JsonObject { ["op"] = "removeRpcs", ["id"] = targetPlayer.ID });
    }

    /// <summary>
    /// This stub's body is empty, so it destroys nothing. PUN destroys every networked object that
    /// the given player instantiated.
    /// </summary>
    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer) { }

    internal static void SendMaxPlayers(int max)
    {
        if (online) Send(new JsonObject { ["op"] = "max", ["max"] = max });
    }

    internal static void SetRoomProperties(Hashtable changed)
    {
        if (online) Send(new JsonObject { ["op"] = "props", ["props"] = Wire.Pairs(changed) });
        else Post(-1, () => Dispatch("OnPhotonCustomRoomPropertiesChanged", changed));
    }

    internal static void RPC(PhotonView view, string method, PhotonTargets target, object[] args)
    {
        PhotonHandler.Ensure();
        args = args ?? new object[0];
        bool local = target == PhotonTargets.All;
        if (online)
        {
            var list = new JsonArray(args.Select(Wire.Enc).ToArray());
            Send(new JsonObject { ["op"] = "rpc", ["view"] = view.viewID, ["method"] = method, ["target"] = target.ToString(), ["args"] = list });
        }
        if (local) ExecuteRpc(view, method, args);
    }

    static void Send(JsonObject m)
    {
        string line = m.ToJsonString();
        lock (sync)
        {
            try { writer?.WriteLine(line); } catch (Exception) { }
        }
    }

    static void Post(int g, Action act) => queue.Enqueue((g, act));

    // Runs on the main thread (PhotonHandler.Update): what was queued before this call.
    internal static void Pump()
    {
        for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
        {
            if (item.gen != -1 && item.gen != gen) continue;
            try { item.act(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // A message from the relay.
    static void Handle(JsonObject m)
    {
        bool roomMsg = current != null && pendingLeaves == 0;
        switch ((string)m["op"])
        {
            case "welcome":
                player.ID = (int)m["id"];
                roomList = Rooms(m["rooms"]);
                state = PeerState.JoinedLobby;
                Dispatch("OnJoinedLobby");
                break;
            case "randomFailed":
                if (state == PeerState.Joining) state = PeerState.JoinedLobby;
                Dispatch("OnPhotonRandomJoinFailed", new object[] { (int)m["code"], (string)m["msg"] });
                break;
            case "joined":
                player.ID = (int)m["id"];
                current = new Room((string)m["name"], (int)m["max"], (bool)m["open"], (bool)m["visible"]);
                foreach (JsonNode p in m["players"].AsArray())
                {
                    int id = (int)p["id"];
                    current.players[id] = id == player.ID ? player : new PhotonPlayer(id, (string)p["name"]);
                }
                current.customProperties.Merge(Wire.Table(m["props"]));
                state = PeerState.Joined;
                if ((bool)m["created"]) Dispatch("OnCreatedRoom");
                Dispatch("OnJoinedRoom");
                break;
            case "left":
                pendingLeaves--;
                roomList = Rooms(m["rooms"]);
                if (state != PeerState.Leaving) break;
                state = PeerState.JoinedLobby;
                Dispatch("OnJoinedLobby");
                break;
            case "playerJoined" when roomMsg:
                var joined = new PhotonPlayer((int)m["id"], (string)m["name"]);
                current.players[joined.ID] = joined;
                Dispatch("OnPhotonPlayerConnected", joined);
                break;
            case "playerLeft" when roomMsg:
                if (!current.players.Remove((int)m["id"], out var gone)) break;
                Dispatch("OnPhotonPlayerDisconnected", gone);
                break;
            case "props" when roomMsg:
                var changed = Wire.Table(m["props"]);
                current.Apply(changed);
                Dispatch("OnPhotonCustomRoomPropertiesChanged", changed);
                break;
            case "rpc" when roomMsg:
                var view = PhotonView.Find((int)m["view"]);
                var args = m["args"].AsArray().Select(Wire.Dec).ToArray();
                if (view == null) Debug.Log("RPC " + m["method"] + " for unknown PhotonView " + m["view"]);
                else ExecuteRpc(view, (string)m["method"], args);
                break;
        }
    }

    static RoomInfo[] Rooms(JsonNode list) => list.AsArray().Select(r =>
    {
        var info = new RoomInfo((string)r["name"], (int)r["max"], (bool)r["open"], (bool)r["visible"]);
        info.count = (int)r["count"];
        return info;
    }).ToArray();

    // Sends a callback as the engine's SendMessage does, once to each active GameObject that has a
    // MonoBehaviour: every behaviour with a method of that name gets it (a method without parameters
    // even when there is an argument).
    internal static void Dispatch(string method, object arg = null)
    {
        var sent = new HashSet<GameObject>();
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (mb != null && sent.Add(mb.gameObject))
                mb.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
    }

    static void Invoke(MethodInfo mi, object target, object[] args)
    {
        try { mi.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    // Runs the [PunRPC] method on every component of the view's GameObject (active or not).
    internal static void ExecuteRpc(PhotonView view, string method, object[] args)
    {
        bool found = false;
        foreach (var mb in view.GetComponents<MonoBehaviour>())
        {
            for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                          .FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC), true) && Fits(x.GetParameters(), args));
                if (mi == null) continue;
                found = true;
                Invoke(mi, mb, args);
                break;
            }
        }
        if (!found) Debug.Log("RPC method '" + method + "' with " + args.Length + " argument(s) not found on PhotonView " + view.viewID);
    }

    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        // The parameter count must equal the argument count exactly, so a [PunRPC] method with a
        // trailing PhotonMessageInfo parameter is never matched here. PUN still calls such a
        // method and fills that last parameter with the sender's info.
        if (ps.Length != args.Length) return false;
        for (int i = 0; i < ps.Length; i++)
            if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
        return true;
    }
}
