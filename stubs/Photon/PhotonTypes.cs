// Stand-in for the Photon PUN client: the small types the game uses (rooms, players, options, lobby, causes, Hashtable, Photon.MonoBehaviour).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's key/value table, used for custom room properties.</summary>
	public class Hashtable : Dictionary<object, object>
	{
	}
}

namespace Photon
{
	/// <summary>PUN's base behaviour. PhotonManager declares its own photonView field, so there is none here.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}

/// <summary>Why a connection could not be made or was lost.</summary>
public enum DisconnectCause
{
	ExceptionOnConnect,
	DisconnectByServer
}

public enum LobbyType
{
	SqlLobby
}

/// <summary>A named lobby. The relay keeps one list of rooms, so the lobby is only carried along.</summary>
public class TypedLobby
{
	public TypedLobby(string name, LobbyType type)
	{
	}
}

public class RoomOptions
{
	public byte maxPlayers;
	public ExitGames.Client.Photon.Hashtable customRoomProperties;
	/// <summary>The keys of customRoomProperties that random matchmaking may match on.</summary>
	public string[] customRoomPropertiesForLobby;
}

/// <summary>A player in the room; the local one is PhotonNetwork.player.</summary>
public class PhotonPlayer
{
	string nickName = "";

	/// <summary>Actor number in the room (join order), -1 when not in a room.</summary>
	public int ID { get; internal set; }
	public bool IsLocal { get; private set; }

	internal PhotonPlayer(bool isLocal, int id, string nick)
	{
		IsLocal = isLocal;
		ID = id;
		nickName = nick ?? "";
	}

	/// <summary>Setting the local player's name tells the relay, so the others see it.</summary>
	public string NickName
	{
		get { return nickName; }
		set
		{
			nickName = value ?? "";
			if (IsLocal)
			{
				PhotonNetwork.SendNickName(nickName);
			}
		}
	}

	internal void SetNickFromRelay(string nick)
	{
		nickName = nick ?? "";
	}
}

/// <summary>A room as the relay lists it to the lobby.</summary>
public class RoomInfo
{
	protected int count;
	protected bool isVisible;

	public int MaxPlayers { get; protected set; }
	public virtual int PlayerCount { get { return count; } }
	public int playerCount { get { return PlayerCount; } }

	internal RoomInfo(int maxPlayers, int count, bool visible)
	{
		MaxPlayers = maxPlayers;
		this.count = count;
		isVisible = visible;
	}
}

/// <summary>The room this device is in. Its players are kept in join order; the relay names the master.</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterActor;

	internal Room(int maxPlayers, bool visible) : base(maxPlayers, 0, visible)
	{
	}

	public override int PlayerCount { get { return players.Count; } }

	/// <summary>Setting it tells the relay (an invisible room is out of random matchmaking).</summary>
	public bool visible
	{
		get { return isVisible; }
		set { isVisible = value; PhotonNetwork.SendVisible(this); }
	}

	/// <summary>Relay updates, without echoing them back.</summary>
	internal void SetVisible(bool visible)
	{
		isVisible = visible;
	}
}
