// Stand-in for Photon PUN, the host's part: the game never calls this class; the start (example/) and the tests do, to play the server and the other players.
using System;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonHost
{
    // A fresh server, the local client disconnected. Call it beside Host.Reset.
    public static void Reset()
    {
        PhotonNetwork.Reset();
    }

    // A remote player joins the local client's room.
    public static PhotonPlayer AddRemotePlayer(string nickName)
    {
        Room room = PhotonNetwork.room;
        if (room == null)
            throw new InvalidOperationException("The local client is in no room");
        if (room.IsFull)
            throw new InvalidOperationException("Room " + room.Name + " is full");
        PhotonPlayer player = room.Add(new PhotonPlayer(false, nickName));
        PhotonNetwork.Callback("OnPhotonPlayerConnected", player);
        return player;
    }

    // A remote player leaves its room; the master passes on if it left.
    public static void RemoveRemotePlayer(PhotonPlayer player)
    {
        Room room = PhotonNetwork.rooms.FirstOrDefault(r => r.players.Contains(player));
        if (room == null || player.IsLocal)
            throw new InvalidOperationException("Not a remote player in a room");
        PhotonPlayer oldMaster = room.master;
        room.Remove(player);
        if (room.PlayerCount == 0)
            PhotonNetwork.rooms.Remove(room);
        if (room != PhotonNetwork.room)
            return;
        PhotonNetwork.Callback("OnPhotonPlayerDisconnected", player);
        if (room.master != oldMaster)
            PhotonNetwork.Callback("OnMasterClientSwitched", room.master);
    }

    // A room hosted by a remote master (its only player) for the local client to join.
    public static Room AddRemoteRoom(string name, Hashtable props, bool open, bool visible, int maxPlayers)
    {
        if (PhotonNetwork.rooms.Any(r => r.Name == name))
            throw new InvalidOperationException("Room " + name + " exists");
        Room room = new Room(name, props, open, visible, maxPlayers);
        room.Add(new PhotonPlayer(false, "Master"));
        PhotonNetwork.rooms.Add(room);
        return room;
    }

    // What a remote player's PhotonNetwork.Instantiate makes on this client: a copy owned by that player.
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position)
    {
        return PhotonNetwork.InstantiateFor(owner, prefabName, position, Quaternion.identity, null);
    }

    // Hands what another copy's view sent (PhotonView.lastSent) to this view's components, reading.
    public static void Receive(PhotonView view, object[] values)
    {
        view.Serialize(new PhotonStream(false, values));
    }
}
