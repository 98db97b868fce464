// Stand-in for the multiplayer game server: a small loopback relay for the networking client
// stand-in (stubs/Photon). One JSON object per line over TCP on 127.0.0.1:<port>.
// It keeps the lobby and the rooms, hands out player IDs (actor numbers per room), merges room properties, relays RPCs
// (keeping the buffered ones for later joiners) and tells the others when a player joins or leaves.
// Values inside messages (properties, RPC arguments) are passed on untouched.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

public class RelayServer
{
    class Client { public int id; public string name = ""; public TcpClient tcp; public StreamWriter w; public Room room; }

    class Room
    {
        public string name; public int max, nextActor = 1; public bool open = true, visible = true;
        public List<Client> players = new List<Client>();
        public Dictionary<string, JsonArray> props = new Dictionary<string, JsonArray>(); // key json -> [key, value]
        public List<(int sender, string line)> buffer = new List<(int, string)>();
    }

    readonly object gate = new object();
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly List<Client> clients = new List<Client>();
    int nextId = 1, nextRoom = 1;
    TcpListener listener;

    public static void Main(string[] args)
    {
        new RelayServer().Start(args.Length > 0 ? int.Parse(args[0]) : 5055);
        Thread.Sleep(Timeout.Infinite);
    }

    // Starts listening on 127.0.0.1 (port 0 picks a free one) and returns the port in use.
    public int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Log("relay listening on 127.0.0.1:" + port);
        new Thread(() =>
        {
            try { while (true) { var tcp = listener.AcceptTcpClient(); new Thread(() => Serve(tcp)) { IsBackground = true }.Start(); } }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { } // stopped between two accepts
        }) { IsBackground = true }.Start();
        return port;
    }

    // Stops listening and drops every connection (as a server going down would).
    public void Stop()
    {
        listener.Stop();
        lock (gate) foreach (var c in clients.ToArray()) c.tcp.Close();
    }

    static void Log(string s) => Console.WriteLine(s);

    void Serve(TcpClient tcp)
    {
        tcp.NoDelay = true;
        var c = new Client { tcp = tcp, w = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
        lock (gate) clients.Add(c);
        try
        {
            var r = new StreamReader(tcp.GetStream());
            string line;
            while ((line = r.ReadLine()) != null)
                lock (gate)
                    try { Handle(c, JsonNode.Parse(line).AsObject()); }
                    catch (Exception e) when (!(e is IOException)) { Log("bad message from player " + c.id + ": " + e.Message); }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        lock (gate)
        {
            clients.Remove(c);
            if (c.id != 0) Log("player " + c.id + " disconnected");
            Leave(c);
        }
        tcp.Close();
    }

    void Send(Client c, JsonObject m) => Send(c, m.ToJsonString());
    void Send(Client c, string line)
    {
        try { c.w.WriteLine(line); } catch (Exception) { }
    }

    void Handle(Client c, JsonObject m)
    {
        string op = (string)m["op"];
        Room room = c.room;
        switch (op)
        {
            case "hello":
                c.id = nextId++; c.name = (string)m["name"] ?? "";
                Log("player " + c.id + " connected as '" + c.name + "'");
                Send(c, new JsonObject { ["op"] = "welcome", ["id"] = c.id, ["rooms"] = RoomList() });
                break;
            case "name":
                c.name = (string)m["name"] ?? "";
                Log("player " + c.id + " is now '" + c.name + "'");
                break;
            case "joinRandom":
                // The first open, visible room with space is taken in dictionary order, with no
                // filter on room properties; Photon's random join can also require matching
                // lobby-listed room properties.
                room = rooms.Values.FirstOrDefault(x => x.open && x.visible && (x.max <= 0 || x.players.Count < x.max));
                if (room == null)
                {
                    Log("random join by player " + c.id + " failed");
                    Send(c, new JsonObject { ["op"] = "randomFailed", ["code"] = 32760, ["msg"] = "No match found" });
                }
                else Join(c, room, false);
                break;
            case "create":
                // Every room gets its name here from a counter ("room-1", "room-2", ...) and any
                // name in the request is not read; Photon keeps a room name the client chooses and
                // makes one up only when none is given.
                string name = "room-" + nextRoom++;
                room = new Room { name = name, max = (int)m["max"], open = (bool)m["open"], visible = (bool)m["visible"] };
                rooms[name] = room;
                Log("room " + name + " created by player " + c.id + " (max " + room.max + ")");
                Join(c, room, true);
                break;
            case "leave":
                Leave(c);
                Send(c, new JsonObject { ["op"] = "left", ["rooms"] = RoomList() });
                break;
            case "max":
                if (room == null) break;
                room.max = (int)m["max"];
                Log("room " + room.name + " max players set to " + room.max);
                break;
            case "props":
                if (room == null) break;
                foreach (JsonArray kv in m["props"].AsArray())
                {
                    string key = kv[0].ToJsonString();
                    if (kv[1] == null) room.props.Remove(key);
                    else room.props[key] = (JsonArray)kv.DeepClone();
                }
                Log("room " + room.name + " properties set by player " + c.id + ": " + m["props"].ToJsonString());
                foreach (var p in room.players) Send(p, m);
                break;
            case "rpc":
                if (room == null) break;
                string target = (string)m["target"];
                string msg = m.ToJsonString();
                bool buffered = target.EndsWith("Buffered");
                Log("rpc " + m["method"] + " from player " + c.id + " in " + room.name + " to " + target);
                if (buffered) room.buffer.Add((c.id, msg));
                foreach (var p in room.players)
                    if (p != c) Send(p, msg);
                break;
            case "removeRpcs":
                if (room == null) break;
                int who = (int)m["id"];
                int n = room.buffer.RemoveAll(b => b.sender == who);
                Log("removed " + n + " buffered rpcs of player " + who + " in " + room.name);
                break;
            default:
                Log("unknown op from player " + c.id + ": " + op);
                break;
        }
    }

    void Join(Client c, Room room, bool created)
    {
        Leave(c);
        c.room = room;
        c.id = room.nextActor++; // actor numbers count per room: the creator is 1 and stays master
        room.players.Add(c);
        Log("player " + c.id + " joined " + room.name + " (" + room.players.Count + "/" + room.max + ")");
        var players = new JsonArray();
        foreach (var p in room.players) players.Add(new JsonObject { ["id"] = p.id, ["name"] = p.name });
        var props = new JsonArray();
        foreach (var kv in room.props.Values) props.Add(kv.DeepClone());
        Send(c, new JsonObject
        {
            ["op"] = "joined", ["id"] = c.id, ["created"] = created, ["name"] = room.name, ["max"] = room.max,
            ["open"] = room.open, ["visible"] = room.visible, ["players"] = players, ["props"] = props
        });
        foreach (var b in room.buffer) Send(c, b.line);
        foreach (var p in room.players)
            if (p != c) Send(p, new JsonObject { ["op"] = "playerJoined", ["id"] = c.id, ["name"] = c.name });
    }

    void Leave(Client c)
    {
        Room room = c.room;
        if (room == null) return;
        c.room = null;
        room.players.Remove(c);
        // The leaving player's buffered RPCs are always dropped here; in Photon this clean-up
        // follows the room's CleanupCacheOnLeave option, which is on by default.
        room.buffer.RemoveAll(b => b.sender == c.id);
        Log("player " + c.id + " left " + room.name);
        foreach (var p in room.players) Send(p, new JsonObject { ["op"] = "playerLeft", ["id"] = c.id });
        if (room.players.Count == 0)
        {
            rooms.Remove(room.name);
            Log("room " + room.name + " removed");
        }
    }

    JsonArray RoomList()
    {
        var list = new JsonArray();
        foreach (var r in rooms.Values)
            list.Add(new JsonObject { ["name"] = r.name, ["count"] = r.players.Count, ["max"] = r.max, ["open"] = r.open, ["visible"] = r.visible });
        return list;
    }
}
