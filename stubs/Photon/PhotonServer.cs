// Stand-in for the Photon server: rooms, online users and RPCs in a JSON file shared by every process
// that uses the same server address (two runs of the game meet there), changed under a file lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>Host side: the state PhotonNetwork shares, and a way for the host to act as the other player.
/// The host's users stay online until SetOnline(id, false); a client unseen for OfflineAfter leaves.</summary>
public static class PhotonServer
{
    static readonly object gate = new object();
    static string path;
    public static TimeSpan OfflineAfter = TimeSpan.FromSeconds(15);

    /// <summary>By default photon-HOST-PORT.json in the temp folder.</summary>
    public static string Path
    {
        get { return path ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "photon-" + PhotonNetwork.ServerAddress.Replace(':', '-') + ".json"); }
        set { path = value; }
    }

    /// <summary>0, or ErrorCode.GameIdAlreadyExists.</summary>
    public static int CreateRoom(string room, string userId) { return Enter(room, userId, userId, true, new RoomOptions(), out RoomData r); }

    /// <summary>0, or ErrorCode.GameDoesNotExist, GameClosed or GameFull.</summary>
    public static int JoinRoom(string room, string userId) { return Enter(room, userId, userId, true, null, out RoomData r); }

    public static void LeaveRoom(string room, string userId) { Change(s => Leave(s, s.rooms.Find(r => r.name == room), userId)); }

    public static void SetOnline(string userId, bool online) { Change(s => online ? Seen(s, userId, true) : Drop(s, userId)); }

    /// <summary>An RPC from fromUserId to the others in the room; their next poll delivers it.</summary>
    public static void SendRpc(string room, string fromUserId, int viewID, string method, params object[] args) { Send(room, fromUserId, false, viewID, method, args); }

    /// <summary>Creates the room when options are given, else joins it.</summary>
    internal static int Enter(string room, string userId, string nick, bool pinned, RoomOptions create, out RoomData entered)
    {
        RoomData r = null;
        int code = Change(s =>
        {
            r = s.rooms.Find(x => x.name == room);
            if (create != null && r != null) return ErrorCode.GameIdAlreadyExists;
            if (create != null) s.rooms.Add(r = new RoomData { name = room, maxPlayers = create.MaxPlayers, open = create.IsOpen, visible = create.IsVisible });
            if (r == null) return ErrorCode.GameDoesNotExist;
            if (r.players.Exists(m => m.user == userId)) return 0;
            if (!r.open) return ErrorCode.GameClosed;
            if (r.maxPlayers > 0 && r.players.Count >= r.maxPlayers) return ErrorCode.GameFull;
            if (pinned || !s.users.ContainsKey(userId)) Seen(s, userId, pinned);
            r.players.Add(new Member { user = userId, nick = nick, id = r.nextId++ });
            r.master = r.master ?? userId;
            return 0;
        });
        entered = r;
        return code;
    }

    /// <summary>Marks the user seen and takes its RPCs into mail (if given); null once it has gone offline.</summary>
    internal static State Poll(string userId, List<Message> mail)
    {
        return Change(s =>
        {
            if (!s.users.ContainsKey(userId)) return null;
            if (s.users[userId] != DateTime.MaxValue) Seen(s, userId, false);
            mail?.AddRange(s.messages.FindAll(m => m.to == userId));
            s.messages.RemoveAll(m => mail != null && m.to == userId);
            return s;
        });
    }

    internal static void Send(string room, string from, bool masterOnly, int viewID, string method, object[] args)
    {
        List<string[]> encoded = new List<string[]>();
        foreach (object a in args ?? new object[0]) encoded.Add(a == null ? null : new[] { a.GetType().AssemblyQualifiedName, JsonUtility.ToJson(a) });
        Change(s =>
        {
            RoomData r = s.rooms.Find(x => x.name == room);
            foreach (Member m in r == null ? new List<Member>() : r.players)
                if (m.user != from && (!masterOnly || m.user == r.master))
                    s.messages.Add(new Message { to = m.user, room = room, from = from, viewID = viewID, method = method, args = encoded });
            return s;
        });
    }

    internal static object[] Decode(List<string[]> args)
    {
        object[] values = new object[args.Count];
        for (int i = 0; i < values.Length; i++)
        {
            if (args[i] == null) continue;
            Type t = Type.GetType(args[i][0], true);
            values[i] = typeof(JsonUtility).GetMethod("FromJson").MakeGenericMethod(t).Invoke(null, new object[] { args[i][1] });
        }
        return values;
    }

    internal static State Seen(State s, string userId, bool pinned)
    {
        s.users[userId] = pinned ? DateTime.MaxValue : DateTime.UtcNow;
        return s;
    }

    static State Leave(State s, RoomData r, string userId)
    {
        if (r == null || r.players.RemoveAll(m => m.user == userId) == 0) return s;
        s.messages.RemoveAll(m => m.to == userId && m.room == r.name);
        if (r.players.Count == 0) s.rooms.Remove(r);
        else if (r.master == userId) r.master = r.players[0].user;
        return s;
    }

    internal static State Drop(State s, string userId)
    {
        s.users.Remove(userId);
        foreach (RoomData r in s.rooms.ToArray()) Leave(s, r, userId);
        return s;
    }

    /// <summary>Under the lock: reads the state, drops users gone offline, changes it and writes it back.</summary>
    internal static T Change<T>(Func<State, T> change)
    {
        lock (gate)
        {
            string file = System.IO.Path.GetFullPath(Path);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using (new FileStream(file + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        State s = (File.Exists(file) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(file)) : null) ?? new State();
                        foreach (KeyValuePair<string, DateTime> u in new Dictionary<string, DateTime>(s.users))
                            if (DateTime.UtcNow - u.Value > OfflineAfter) Drop(s, u.Key);
                        T result = change(s);
                        File.WriteAllText(file, JsonConvert.SerializeObject(s, Formatting.Indented));
                        return result;
                    }
                }
                catch (IOException) when (tries < 2000) { Thread.Sleep(5); }
            }
        }
    }

    internal class State
    {
        public Dictionary<string, DateTime> users = new Dictionary<string, DateTime>();
        public List<RoomData> rooms = new List<RoomData>();
        public List<Message> messages = new List<Message>();
    }

    internal class RoomData
    {
        public string name, master;
        public int maxPlayers, nextId = 1;
        public bool open = true, visible = true;
        public List<Member> players = new List<Member>();
    }

    internal class Member { public string user, nick; public int id; }

    internal class Message { public string to, room, from, method; public int viewID; public List<string[]> args; }
}
