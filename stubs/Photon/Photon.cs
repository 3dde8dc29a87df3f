// Stand-in for Photon PUN classic and its cloud (the global PhotonNetwork, PhotonView, PhotonPlayer,
// PhotonStream, Room, RPCs; the Photon namespace's MonoBehaviour and PunBehaviour;
// ExitGames.Client.Photon.Hashtable). Plain and in process: offline until ConnectUsingSettings, then in
// the lobby, whose room list holds the rooms made in this process and those a test adds. There is no
// other real player: a test joins one to a room (AddPlayerForTest), instantiates its views here with
// isMine false, and gives its streams and RPCs (SerializeForTest, RpcForTest). RPCs reach the views in
// this process (All at once, AllViaServer as it comes back from the server: on the next frame's Update,
// while the message queue runs); those meant for the others are kept in SentToOthers. The callbacks are
// called at once on every PunBehaviour in the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonView photonView;
}

public enum PhotonTargets { All, Others, AllViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonPlayer
{
    public PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
    }

    public int ID { get; private set; }
    public string NickName { get; set; }
    public Hashtable CustomProperties { get; private set; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (KeyValuePair<object, object> kv in propertiesToSet) CustomProperties[kv.Key] = kv.Value;
    }
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    internal PhotonPlayer Master;

    public string Name { get; internal set; }
    public bool IsOpen { get; set; } = true;
    public int MaxPlayers { get; set; }
    public int PlayerCount { get { return Players.Count; } }
}

public class Room : RoomInfo
{
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby
{
}

public class PhotonStream
{
    readonly List<object> m_Data;
    int m_Read;

    public PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        m_Data = incoming == null ? new List<object>() : new List<object>(incoming);
    }

    public bool isWriting { get; private set; }
    public void SendNext(object obj) { m_Data.Add(obj); }
    public object ReceiveNext() { return m_Read < m_Data.Count ? m_Data[m_Read++] : null; }
    public object[] ToArray() { return m_Data.ToArray(); }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    /// <summary>The PUN callbacks that the scripts override.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    int m_ViewId;

    public int viewID
    {
        get { return m_ViewId; }
        set { PhotonNetwork.RegisterView(this, value); m_ViewId = value; }
    }

    /// <summary>The player who instantiated the view (null for a scene object's view).</summary>
    public PhotonPlayer owner { get; internal set; }
    public bool isMine { get { return owner == null || owner == PhotonNetwork.player; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonNetwork.room != null) PhotonNetwork.SentToOthers.Add(new KeyValuePair<string, object[]>(methodName, parameters));
        if (target == PhotonTargets.All) PhotonNetwork.Deliver(this, methodName, parameters, PhotonNetwork.player);
        if (target == PhotonTargets.AllViaServer) PhotonNetwork.Later(() => { if (this) PhotonNetwork.Deliver(this, methodName, parameters, PhotonNetwork.player); });
    }

    void OnDestroy() { PhotonNetwork.ForgetView(this); }
}

public static class PhotonNetwork
{
    static readonly Dictionary<int, PhotonView> s_Views = new Dictionary<int, PhotonView>();
    static readonly List<Room> s_Rooms = new List<Room>();
    static readonly List<Action> s_Incoming = new List<Action>();
    static PhotonHandler s_Handler;
    static PhotonPlayer s_Local;
    static int s_LastPlayerId, s_LastViewId;

    /// <summary>Stand-in only: the RPCs sent while in a room (what the other players receive), oldest first.</summary>
    public static readonly List<KeyValuePair<string, object[]>> SentToOthers = new List<KeyValuePair<string, object[]>>();

    static PhotonNetwork() { Engine.AddResetHook(Reset); }

    static void Reset()
    {
        s_Views.Clear();
        s_Rooms.Clear();
        s_Incoming.Clear();
        s_Handler = null;
        isMessageQueueRunning = true;
        SentToOthers.Clear();
        s_Local = new PhotonPlayer(s_LastPlayerId = 1, "");
        s_LastViewId = 0;
        connected = false;
        room = null;
    }

    public static bool connected { get; private set; }
    public static bool isMessageQueueRunning { get; set; } = true;
    public static Room room { get; private set; }
    public static PhotonPlayer player { get { return s_Local ?? (s_Local = new PhotonPlayer(s_LastPlayerId = 1, "")); } }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static bool isMasterClient { get { return room == null || room.Master == player; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.Players.ToArray(); } }

    /// <summary>Connects to the cloud and joins its lobby.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        connected = true;
        Callback("OnJoinedLobby");
        Callback("OnReceivedRoomListUpdate");
        return true;
    }

    public static RoomInfo[] GetRoomList() { return s_Rooms.ToArray(); }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room != null || s_Rooms.Any(r => r.Name == roomName))
        {
            Debug.LogError("CreateRoom failed: " + (connected ? "room " + roomName + " exists or already in a room" : "not connected"));
            return false;
        }
        Room r = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers, Master = player };
        s_Rooms.Add(r);
        return Enter(r);
    }

    public static bool JoinRoom(string roomName)
    {
        Room r = s_Rooms.FirstOrDefault(x => x.Name == roomName);
        if (!connected || room != null || r == null || !r.IsOpen || r.PlayerCount >= r.MaxPlayers)
        {
            Callback("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, r == null ? "Game does not exist" : "Game closed or full" });
            return false;
        }
        return Enter(r);
    }

    static bool Enter(Room r)
    {
        r.Players.Add(player);
        room = r;
        Callback("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null) return false;
        Leave(room, player);
        room = null;
        return true;
    }

    static void Leave(Room r, PhotonPlayer p)
    {
        r.Players.Remove(p);
        if (r.Master == p) r.Master = r.Players.FirstOrDefault();
        if (r.PlayerCount == 0) s_Rooms.Remove(r);
    }

    public static void Disconnect()
    {
        LeaveRoom();
        connected = false;
    }

    public static void LoadLevel(string levelName)
    {
        isMessageQueueRunning = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    public static int GetPing() { return connected ? 30 : 0; }

    public static int AllocateViewID() { return player.ID * 1000 + ++s_LastViewId; }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return InstantiateForTest(player, prefabName, position, rotation);
    }

    internal static void RegisterView(PhotonView view, int id)
    {
        ForgetView(view);
        if (id != 0) s_Views[id] = view;
    }

    internal static void ForgetView(PhotonView view)
    {
        PhotonView v;
        if (s_Views.TryGetValue(view.viewID, out v) && v == (object)view) s_Views.Remove(view.viewID);
    }

    /// <summary>Calls the [PunRPC] method of that name on the view's object, as a message from `sender`.</summary>
    internal static void Deliver(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        args = args ?? new object[0];
        bool found = false;
        foreach (Component c in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC), true) && Fits(x, args));
            if (m == null) continue;
            found = true;
            object[] a = m.GetParameters().Length == args.Length ? args
                : args.Concat(new object[] { new PhotonMessageInfo { sender = sender, photonView = view } }).ToArray();
            try { m.Invoke(c, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
        if (!found) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC] attribute");
    }

    static bool Fits(MethodInfo m, object[] args)
    {
        ParameterInfo[] ps = m.GetParameters();
        return ps.Length == args.Length || (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo));
    }

    /// <summary>What comes back from the server, run by the "PhotonMono" object's Update while the message queue runs.</summary>
    internal static void Later(Action message)
    {
        s_Incoming.Add(message);
        if (s_Handler != null) return;
        s_Handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
        UnityEngine.Object.DontDestroyOnLoad(s_Handler.gameObject);
    }

    internal class PhotonHandler : UnityEngine.MonoBehaviour
    {
        void Update()
        {
            while (isMessageQueueRunning && s_Incoming.Count > 0)
            {
                Action message = s_Incoming[0];
                s_Incoming.RemoveAt(0);
                message();
            }
        }
    }

    static void Callback(string name, params object[] args)
    {
        foreach (Photon.PunBehaviour b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
            Engine.Call(b, name, args);
    }

    // ---------------------------------------------------------------- stand-in only: the other players

    /// <summary>
    /// Stand-in only: another player, with these custom properties, joins the room of that name (made
    /// in the lobby's list, with that player as its master, if there is none yet).
    /// </summary>
    public static PhotonPlayer AddPlayerForTest(string roomName, string nickName, Hashtable properties)
    {
        Room r = s_Rooms.FirstOrDefault(x => x.Name == roomName);
        PhotonPlayer p = new PhotonPlayer(++s_LastPlayerId, nickName);
        p.SetCustomProperties(properties);
        if (r == null) s_Rooms.Add(r = new Room { Name = roomName, MaxPlayers = 6, Master = p });
        r.Players.Add(p);
        if (connected && room == null) Callback("OnReceivedRoomListUpdate");
        return p;
    }

    /// <summary>Stand-in only: that player leaves its room; its objects go, the room's players are told.</summary>
    public static void RemovePlayerForTest(PhotonPlayer p)
    {
        Room r = s_Rooms.First(x => x.Players.Contains(p));
        Leave(r, p);
        foreach (PhotonView v in s_Views.Values.Where(v => v.owner == p).ToArray()) UnityEngine.Object.Destroy(v.gameObject);
        if (r == room) Callback("OnPhotonPlayerDisconnected", p);
        else if (connected && room == null) Callback("OnReceivedRoomListUpdate");
    }

    /// <summary>Stand-in only (Instantiate for the local player): a prefab from Resources instantiated by that player.</summary>
    public static GameObject InstantiateForTest(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.owner = owner;
        view.viewID = owner.ID * 1000 + ++s_LastViewId;
        return go;
    }

    /// <summary>
    /// Stand-in only: one OnPhotonSerializeView of the view's object: a local view writes (what is
    /// returned), another player's view reads `received`.
    /// </summary>
    public static object[] SerializeForTest(int viewID, params object[] received)
    {
        PhotonView view = s_Views[viewID];
        PhotonStream stream = new PhotonStream(view.isMine, received);
        foreach (Component c in view.GetComponents<UnityEngine.MonoBehaviour>())
            Engine.Call(c, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo { sender = view.owner, photonView = view } });
        return stream.ToArray();
    }

    /// <summary>Stand-in only: an RPC that another player sent to the view of that id.</summary>
    public static void RpcForTest(PhotonPlayer sender, int viewID, string method, params object[] args)
    {
        Deliver(s_Views[viewID], method, args, sender);
    }
}
