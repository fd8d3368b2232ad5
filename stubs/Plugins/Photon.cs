// Stand-in for Photon PUN (classic), a game's server and its client library: one local client and an in-memory server with rooms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    // Photon's hashtable: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    // A web RPC's answer; no web RPC is ever made here.
    public class OperationResponse
    {
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public enum OwnershipOption { Fixed, Takeover, Request }

public enum DisconnectCause { Exception, DisconnectByClientTimeout, DisconnectByServerTimeout }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class TypedLobby
{
}

public class AuthenticationValues
{
    public string UserId;
}

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public bool PublishUserId;
}

public static class PunTeams
{
    public enum Team : byte { none, red, blue }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonView photonView;
}

public class PhotonPlayer
{
    public PhotonPlayer(bool isLocal, string nickName)
    {
        IsLocal = isLocal;
        NickName = nickName;
    }

    // Numbered from 1 in joining order within a room; -1 outside one.
    public int ID { get; internal set; } = -1;
    public string NickName { get; set; }
    public string UserId { get; internal set; }
    public bool IsLocal { get; private set; }
    public Hashtable CustomProperties { get; } = new Hashtable();

    public int GetScore() { return CustomProperties["score"] is int score ? score : 0; }
    /// <summary>
    /// The score goes only into this local table. PUN's SetScore goes through SetCustomProperties,
    /// which syncs the score to the room and raises OnPhotonPlayerPropertiesChanged, a callback
    /// this stub never sends.
    /// </summary>
    public void SetScore(int score) { CustomProperties["score"] = score; }
    public void AddScore(int amount) { SetScore(GetScore() + amount); }
    public void SetTeam(PunTeams.Team team) { CustomProperties["team"] = (byte)team; }
    public PunTeams.Team GetTeam() { return CustomProperties["team"] is byte team ? (PunTeams.Team)team : PunTeams.Team.none; }
}

// A room on the in-memory server, shared by every client in it.
public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    private int lastPlayerId;

    internal Room(string name, Hashtable properties, bool open, bool visible, int maxPlayers)
    {
        Name = name;
        CustomProperties = properties ?? new Hashtable();
        IsOpen = open;
        IsVisible = visible;
        MaxPlayers = maxPlayers;
    }

    public string Name { get; private set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public int MaxPlayers { get; set; } // 0: no limit
    public int PlayerCount { get { return players.Count; } }
    public Hashtable CustomProperties { get; private set; }

    internal bool IsFull { get { return MaxPlayers > 0 && players.Count >= MaxPlayers; } }

    internal PhotonPlayer Add(PhotonPlayer player)
    {
        player.ID = ++lastPlayerId;
        players.Add(player);
        if (master == null)
            master = player;
        return player;
    }

    // The master passes to the lowest remaining ID.
    internal void Remove(PhotonPlayer player)
    {
        players.Remove(player);
        if (master == player)
            master = players.OrderBy(p => p.ID).FirstOrDefault();
    }
}

public class PhotonStream
{
    private readonly bool writing;
    private readonly List<object> values;
    private int next;

    // A writing stream starts empty; a reading stream hands out the given values in order.
    public PhotonStream(bool writing, IEnumerable<object> values = null)
    {
        this.writing = writing;
        this.values = values == null ? new List<object>() : new List<object>(values);
    }

    public bool isWriting { get { return writing; } }

    public void SendNext(object value)
    {
        if (!writing)
            throw new InvalidOperationException("SendNext on a reading stream");
        values.Add(value);
    }

    public object ReceiveNext()
    {
        if (writing)
            throw new InvalidOperationException("ReceiveNext on a writing stream");
        return values[next++];
    }

    public object[] ToArray() { return values.ToArray(); }
}

public class PhotonView : MonoBehaviour
{
    private static readonly List<PhotonView> views = new List<PhotonView>();
    private static readonly Dictionary<(Type, string, int, bool), MethodInfo> methods = new Dictionary<(Type, string, int, bool), MethodInfo>();

    public int viewID;
    public int ownerId; // 0: a scene object, the master's
    public object[] instantiationData;
    public OwnershipOption ownershipTransfer = OwnershipOption.Fixed;

    // What the components wrote in the latest OnPhotonSerializeView, for the host to hand to another copy.
    public object[] lastSent { get; private set; } = new object[0];

    public bool isMine
    {
        get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; }
    }

    private void Awake()
    {
        if (viewID == 0)
            viewID = PhotonNetwork.NextViewId();
        views.Add(this);
    }

    // Sends this frame's state: the owner's components write it.
    private void LateUpdate()
    {
        if (!isMine)
            return;
        // This stub writes the owner's state every frame. PUN serializes only at its send rate
        // (sendRateOnSerialize, ten times a second by default).
        PhotonStream stream = new PhotonStream(true);
        Serialize(stream);
        lastSent = stream.ToArray();
    }

    internal void Serialize(PhotonStream stream)
    {
        PhotonMessageInfo info = new PhotonMessageInfo { sender = PhotonNetwork.player, photonView = this };
        // Every behaviour on the view's own object that has OnPhotonSerializeView is called here,
        // while PUN calls only the view's observed components.
        foreach (MonoBehaviour component in Components())
        {
            MethodInfo method = FindMethod(component.GetType(), "OnPhotonSerializeView", 2, false);
            if (method != null)
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, new object[] { stream, info }, null);
        }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Only one client runs here: the others get nothing to run on this machine.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered)
            return;
        // A MasterClient call made by a client that is not the master is dropped here, while PUN
        // sends it to the master. AllBuffered runs just like All: nothing is kept for players who
        // join later, as PUN's server would keep it.
        if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)
            return;
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (MonoBehaviour component in Components())
        {
            MethodInfo method = FindMethod(component.GetType(), methodName, parameters.Length, true);
            if (method == null)
                continue;
            found = true;
            method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, parameters, null);
        }
        if (!found)
            Debug.Log("PhotonView " + viewID + " has no method \"" + methodName + "\" marked with [PunRPC]");
    }

    public void RequestOwnership()
    {
        // Ownership passes at once here, whatever ownershipTransfer says. In PUN the request goes
        // to the owner: a Takeover view changes hands, a Request view waits for the owner's answer
        // in OnOwnershipRequest, and a Fixed view keeps its owner.
        ownerId = PhotonNetwork.player.ID;
    }

    public static PhotonView Find(int viewID)
    {
        views.RemoveAll(v => v == null);
        return views.Find(v => v.viewID == viewID);
    }

    internal static void Clear() { views.Clear(); }

    private MonoBehaviour[] Components()
    {
        return GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == gameObject).ToArray();
    }

    // Finds the method by name and argument count, private ones and those of base classes too (remembered per type).
    private static MethodInfo FindMethod(Type type, string name, int argCount, bool rpc)
    {
        var key = (type, name, argCount, rpc);
        MethodInfo found;
        if (methods.TryGetValue(key, out found))
            return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount
                && (!rpc || Attribute.IsDefined(m, typeof(PunRPC))));
        return methods[key] = found;
    }
}

public interface IPunCallbacks
{
    void OnConnectedToMaster();
    void OnConnectedToPhoton();
    void OnConnectionFail(DisconnectCause cause);
    void OnCreatedRoom();
    void OnCustomAuthenticationFailed(string debugMessage);
    void OnCustomAuthenticationResponse(Dictionary<string, object> data);
    void OnDisconnectedFromPhoton();
    void OnFailedToConnectToPhoton(DisconnectCause cause);
    void OnJoinedLobby();
    void OnJoinedRoom();
    void OnLeftLobby();
    void OnLeftRoom();
    void OnLobbyStatisticsUpdate();
    void OnMasterClientSwitched(PhotonPlayer newMasterClient);
    void OnOwnershipRequest(object[] viewAndPlayer);
    void OnOwnershipTransfered(object[] viewAndPlayers);
    void OnPhotonCreateRoomFailed(object[] codeAndMsg);
    void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged);
    void OnPhotonInstantiate(PhotonMessageInfo info);
    void OnPhotonJoinRoomFailed(object[] codeAndMsg);
    void OnPhotonMaxCccuReached();
    void OnPhotonPlayerActivityChanged(PhotonPlayer otherPlayer);
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer);
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);
    void OnPhotonRandomJoinFailed(object[] codeAndMsg);
    void OnReceivedRoomListUpdate();
    void OnUpdatedFriendList();
    void OnWebRpcResponse(ExitGames.Client.Photon.OperationResponse response);
}

public static class PhotonNetwork
{
    // Photon's error codes for failed joins and creates.
    private const short gameIdAlreadyExists = 32766, gameFull = 32765, gameClosed = 32764, noRandomMatchFound = 32760, gameDoesNotExist = 32758;

    internal static readonly List<Room> rooms = new List<Room>();
    private static bool connecting;
    private static int lastViewId;
    private static int lastRoomName;

    public static AuthenticationValues AuthValues;
    public static bool autoJoinLobby;
    public static bool automaticallySyncScene;

    static PhotonNetwork() { Reset(); }

    public static bool connected { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer player { get; private set; }
    public static bool isMasterClient { get { return room != null && room.master == player; } }
    // Every connected player: those in rooms, and the local client outside one.
    public static int countOfPlayers { get { return rooms.Sum(r => r.PlayerCount) + (connected && room == null ? 1 : 0); } }

    // The room's players by ID; outside a room, only the local one.
    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new[] { player } : room.players.OrderBy(p => p.ID).ToArray(); }
    }

    // A fresh server, the local client disconnected.
    internal static void Reset()
    {
        rooms.Clear();
        room = null;
        player = new PhotonPlayer(true, "");
        connected = connecting = false;
        lastViewId = lastRoomName = 0;
        AuthValues = null;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        PhotonView.Clear();
    }

    // Delivered on the next frame, as from a network, to every active behaviour having the method.
    internal static void Callback(string name, params object[] args)
    {
        Host.Later(() => Host.Broadcast(name, args));
    }

    internal static int NextViewId() { return ++lastViewId; }

    /// <summary>
    /// The gameVersion argument is ignored here; PUN uses it to keep clients of different versions
    /// apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected || connecting)
        {
            Debug.Log("ConnectUsingSettings: already connected");
            return false;
        }
        connecting = true;
        Host.Later(() =>
        {
            if (!connecting)
                return;
            connecting = false;
            connected = true;
            player.UserId = AuthValues != null ? AuthValues.UserId : null;
            Host.Broadcast("OnConnectedToPhoton");
            Host.Broadcast(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (!connected && !connecting)
            return;
        if (room != null)
            Leave();
        connected = connecting = false;
        Callback("OnDisconnectedFromPhoton");
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!Ready("JoinRandomRoom"))
            return false;
        Room found = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull
            && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
            && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(p => Equals(r.CustomProperties[p.Key], p.Value))));
        if (found == null)
            Callback("OnPhotonRandomJoinFailed", (object)new object[] { noRandomMatchFound, "No match found" });
        else
            Join(found);
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Ready("CreateRoom"))
            return false;
        if (string.IsNullOrEmpty(roomName))
            roomName = "Room#" + ++lastRoomName;
        if (rooms.Any(r => r.Name == roomName))
        {
            Callback("OnPhotonCreateRoomFailed", (object)new object[] { gameIdAlreadyExists, "A game with this name already exists" });
            return true;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        Hashtable properties = new Hashtable();
        if (options.CustomRoomProperties != null)
            foreach (var p in options.CustomRoomProperties)
                properties[p.Key] = p.Value;
        Room created = new Room(roomName, properties, options.IsOpen, options.IsVisible, options.MaxPlayers);
        rooms.Add(created);
        Callback("OnCreatedRoom");
        Join(created);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Ready("JoinRoom"))
            return false;
        Room found = rooms.FirstOrDefault(r => r.Name == roomName);
        if (found == null)
            Callback("OnPhotonJoinRoomFailed", (object)new object[] { gameDoesNotExist, "Game does not exist" });
        else if (!found.IsOpen)
            Callback("OnPhotonJoinRoomFailed", (object)new object[] { gameClosed, "Game closed" });
        else if (found.IsFull)
            Callback("OnPhotonJoinRoomFailed", (object)new object[] { gameFull, "Game full" });
        else
            Join(found);
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null)
        {
            Debug.Log("LeaveRoom: not in a room");
            return false;
        }
        Leave();
        Callback("OnLeftRoom");
        return true;
    }

    /// <summary>
    /// The group argument is ignored here, unlike PUN, which gives the new view that interest
    /// group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        return InstantiateFor(player, prefabName, position, rotation, data);
    }

    // Also makes a remote player's copy here (PhotonHost): its view is that player's.
    internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        if (room == null)
        {
            Debug.Log("PhotonNetwork.Instantiate " + prefabName + ": not in a room");
            return null;
        }
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
        {
            Debug.Log("PhotonNetwork.Instantiate: no prefab with a PhotonView at Resources/" + prefabName);
            return null;
        }
        return Host.Instantiate(prefab, position, rotation, copy =>
        {
            PhotonView view = copy.GetComponent<PhotonView>();
            view.viewID = NextViewId();
            view.ownerId = owner.ID;
            view.instantiationData = data;
        });
    }

    public static void LoadLevel(string levelName)
    {
        // Only this client loads the scene. With automaticallySyncScene set, PUN's master also
        // makes the others in the room load it.
        SceneManager.LoadScene(levelName);
    }

    private static bool Ready(string operation)
    {
        if (!connected || room != null)
        {
            Debug.Log(operation + ": only possible when connected and not in a room");
            return false;
        }
        return true;
    }

    private static void Join(Room joined)
    {
        joined.Add(player);
        room = joined;
        Callback("OnJoinedRoom");
    }

    private static void Leave()
    {
        room.Remove(player);
        if (room.PlayerCount == 0)
            rooms.Remove(room);
        room = null;
        player.ID = -1;
    }
}
