// Stand-in for Photon PUN classic (the global PhotonNetwork, PhotonView, PhotonPlayer, PhotonStream,
// RPCs; the Photon namespace's MonoBehaviour and PunBehaviour; ExitGames.Client.Photon.Hashtable).
// Plain and in process: until a connection is made, the game is offline (not connected) with a local
// player; RPCs reach the views that are in this process.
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
    public double timestamp;
    public PhotonView photonView;
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonPlayer
{
    public PhotonPlayer(int id, string nickName, bool isLocal)
    {
        ID = id;
        NickName = nickName;
        IsLocal = isLocal;
    }

    public int ID { get; private set; }
    public string NickName { get; set; }
    public bool IsLocal { get; private set; }
    public bool IsMasterClient { get { return PhotonNetwork.room == null ? IsLocal : PhotonNetwork.room.MasterClientId == ID; } }
    public Hashtable CustomProperties { get; private set; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (KeyValuePair<object, object> kv in propertiesToSet) CustomProperties[kv.Key] = kv.Value;
    }

    public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
}

public class Room
{
    public string Name { get; internal set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public int MaxPlayers { get; set; }
    public int PlayerCount { get { return Players.Count; } }
    public int MasterClientId { get; internal set; }
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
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
    public bool isReading { get { return !isWriting; } }
    public int Count { get { return m_Data.Count; } }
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

    /// <summary>The PUN callbacks, called by the stand-in on every PunBehaviour in the scene.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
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

    /// <summary>The player whose view this is (the local player's unless a remote player instantiated it).</summary>
    public PhotonPlayer owner { get; internal set; }
    public bool isMine { get { return owner == null || owner.IsLocal; } }
    public List<Component> ObservedComponents { get; set; } = new List<Component>();

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, target, parameters ?? new object[0]);
    }

    void OnDestroy() { PhotonNetwork.ForgetView(this); }
}

public static class PhotonNetwork
{
    static readonly Dictionary<int, PhotonView> s_Views = new Dictionary<int, PhotonView>();
    static PhotonPlayer s_Local;
    static int s_LastViewId;

    /// <summary>Stand-in only: the RPCs sent to other players (Others, or All/AllViaServer while in a room), oldest first.</summary>
    public static readonly List<KeyValuePair<string, object[]>> SentToOthers = new List<KeyValuePair<string, object[]>>();

    static PhotonNetwork() { Engine.AddResetHook(Reset); }

    static void Reset()
    {
        s_Views.Clear();
        SentToOthers.Clear();
        s_Local = new PhotonPlayer(1, "", true);
        s_LastViewId = 0;
        connected = false;
        room = null;
        isMessageQueueRunning = true;
    }

    public static bool connected { get; internal set; }
    public static bool isMessageQueueRunning { get; set; } = true;
    public static Room room { get; internal set; }
    public static PhotonPlayer player { get { return s_Local ?? (s_Local = new PhotonPlayer(1, "", true)); } }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static bool isMasterClient { get { return !connected || room == null || player.IsMasterClient; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.Players.ToArray(); } }

    public static void Disconnect()
    {
        if (!connected) return;
        if (room != null) LeaveRoom(false);
        connected = false;
        Callback("OnDisconnectedFromPhoton");
    }

    public static bool JoinRoom(string roomName)
    {
        Debug.Log("PhotonNetwork.JoinRoom(" + roomName + ") while not connected");
        return false;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null) return false;
        room.Players.Remove(player);
        room = null;
        Callback("OnLeftRoom");
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        isMessageQueueRunning = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    public static int GetPing() { return connected ? 30 : 0; }

    public static int AllocateViewID() { return ++s_LastViewId + player.ID * 1000; }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        if (view != null)
        {
            view.owner = player;
            view.viewID = AllocateViewID();
        }
        return go;
    }

    internal static void RegisterView(PhotonView view, int id)
    {
        if (view.viewID != 0) s_Views.Remove(view.viewID);
        if (id != 0) s_Views[id] = view;
    }

    internal static void ForgetView(PhotonView view)
    {
        PhotonView v;
        if (s_Views.TryGetValue(view.viewID, out v) && v == (object)view) s_Views.Remove(view.viewID);
    }

    internal static void SendRpc(PhotonView view, string method, PhotonTargets target, object[] args)
    {
        bool toSelf = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered
            && (target != PhotonTargets.MasterClient || isMasterClient);
        if (room != null && target != PhotonTargets.MasterClient) SentToOthers.Add(new KeyValuePair<string, object[]>(method, args));
        if (toSelf) Deliver(view, method, args, player);
    }

    /// <summary>Calls the [PunRPC] method of that name on the view's object, as a message from `sender`.</summary>
    public static void Deliver(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        bool found = false;
        foreach (Component c in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC), true) && Fits(x, args));
            if (m == null) continue;
            found = true;
            object[] a = args;
            if (m.GetParameters().Length == args.Length + 1)
                a = args.Concat(new object[] { new PhotonMessageInfo { sender = sender, photonView = view } }).ToArray();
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

    internal static void Callback(string name, params object[] args)
    {
        foreach (Photon.PunBehaviour b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
            Engine.Call(b, name, args);
    }
}
