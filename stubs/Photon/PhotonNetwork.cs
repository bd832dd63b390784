// Stand-in for the Photon PUN client (PhotonNetwork): one TCP link to the relay (stubs/PhotonServer, line-delimited JSON), callbacks in frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

/// <summary>
/// The device's network state (static, one device per process). A reader thread queues what the relay
/// sends; the hidden "PhotonMono" object handles the queue in its Update, so callbacks (OnJoinedLobby,
/// OnJoinedRoom, ...) reach every active MonoBehaviour that has the method, on the main thread.
/// The relay address is LUDO_PHOTON (host:port), default localhost:5055.
/// </summary>
public static class PhotonNetwork
{
	/// <summary>One connection; messages of a link that was closed since are dropped.</summary>
	sealed class Link
	{
		public readonly object sendLock = new object();
		public TcpClient tcp;
		public StreamWriter writer;
		public volatile bool closed;
	}

	static Link link;
	static bool inLobby;
	static Room currentRoom;
	static RoomInfo[] roomList = new RoomInfo[0];
	static PhotonMono mono;
	static readonly ConcurrentQueue<KeyValuePair<Link, JsonObject>> incoming = new ConcurrentQueue<KeyValuePair<Link, JsonObject>>();
	static readonly AutoResetEvent arrived = new AutoResetEvent(false);
	// A request the relay answers (connect; random, create, join) is awaited by the next frame.
	static bool awaitingLobby, awaitingRoom, replied;
	static DateTime awaitUntil;
	const double ReplyTimeoutSeconds = 5;
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");

	public static PhotonPlayer player { get { return localPlayer; } }
	public static Room room { get { return currentRoom; } }
	public static bool inRoom { get { return currentRoom != null; } }
	/// <summary>The room's players but this device, in join order; empty when not in a room.</summary>
	public static PhotonPlayer[] otherPlayers
	{
		get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.players.FindAll(p => !p.IsLocal).ToArray(); }
	}

	/// <summary>The earliest player still in the room (as the relay names it); false when not in a room.</summary>
	public static bool isMasterClient
	{
		get { return currentRoom != null && currentRoom.masterActor == localPlayer.ID; }
	}

	/// <summary>The rooms the relay last listed to the lobby.</summary>
	public static RoomInfo[] GetRoomList()
	{
		return roomList;
	}

	/// <summary>Connects to the relay; then OnJoinedLobby, or OnFailedToConnectToPhoton(cause).</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		EnsureMono();
		if (link != null)
		{
			Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: already connected");
			return false;
		}
		string host;
		int port;
		ReadAddress(out host, out port);
		var l = new Link();
		link = l;
		awaitingLobby = true;
		awaitUntil = DateTime.UtcNow.AddSeconds(ReplyTimeoutSeconds);
		var reader = new Thread(() => ReadLoop(l, host, port, gameVersion ?? ""));
		reader.IsBackground = true;
		reader.Name = "Photon reader";
		reader.Start();
		return true;
	}

	/// <summary>Leaves the room (the others get OnPhotonPlayerDisconnected) and closes the link.</summary>
	public static void Disconnect()
	{
		Link l = link;
		if (l == null)
		{
			return;
		}
		if (currentRoom != null)
		{
			Send(new JsonObject { ["op"] = "leave" });
		}
		l.closed = true;
		lock (l.sendLock)
		{
			if (l.tcp != null)
			{
				try { l.tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
				l.tcp.Close();
			}
		}
		ResetState();
	}

	/// <summary>Joins a visible room with these max players and lobby properties; else OnPhotonRandomJoinFailed.</summary>
	public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!CanEnterRoom("JoinRandomRoom"))
		{
			return false;
		}
		return Request(new JsonObject
		{
			["op"] = "random",
			["max"] = (int)expectedMaxPlayers,
			["props"] = EncodeTable(expectedCustomRoomProperties),
			["nick"] = localPlayer.NickName
		});
	}

	/// <summary>Creates and joins a room (null name: the relay picks a unique one); a taken name: OnPhotonCreateRoomFailed.</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom"))
		{
			return false;
		}
		RoomOptions options = roomOptions ?? new RoomOptions();
		var lobbyKeys = new JsonArray();
		if (options.customRoomPropertiesForLobby != null)
		{
			foreach (string key in options.customRoomPropertiesForLobby)
			{
				lobbyKeys.Add(key);
			}
		}
		return Request(new JsonObject
		{
			["op"] = "create",
			["name"] = string.IsNullOrEmpty(roomName) ? null : roomName,
			["max"] = (int)options.maxPlayers,
			["props"] = EncodeTable(options.customRoomProperties),
			["lobbyProps"] = lobbyKeys,
			["nick"] = localPlayer.NickName
		});
	}

	/// <summary>Joins the room of that name; missing or full: OnPhotonJoinRoomFailed.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom"))
		{
			return false;
		}
		return Request(new JsonObject { ["op"] = "join", ["name"] = roomName ?? "", ["nick"] = localPlayer.NickName });
	}

	// ---- used by PhotonPlayer, Room and PhotonView ----

	internal static void SendNickName(string nick)
	{
		if (currentRoom != null)
		{
			Send(new JsonObject { ["op"] = "nick", ["nick"] = nick });
		}
	}

	internal static void SendVisible(Room r)
	{
		if (r == currentRoom)
		{
			Send(new JsonObject { ["op"] = "visible", ["visible"] = r.visible });
		}
	}

	internal static void SendRpc(int viewID, string methodName, JsonArray args)
	{
		Send(new JsonObject
		{
			["op"] = "rpc",
			["view"] = viewID,
			["method"] = methodName,
			["args"] = args.DeepClone()
		});
	}

	/// <summary>Arguments as JSON values; enums go as their int value.</summary>
	internal static JsonArray EncodeArgs(object[] parameters)
	{
		var array = new JsonArray();
		if (parameters == null)
		{
			return array;
		}
		foreach (object p in parameters)
		{
			array.Add(EncodeValue(p));
		}
		return array;
	}

	/// <summary>Calls the [PunRPC] method of that name on the behaviours of the view's GameObject.</summary>
	internal static void InvokeRpc(PhotonView view, string methodName, JsonArray args)
	{
		bool found = false;
		foreach (UnityEngine.MonoBehaviour behaviour in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null)
			{
				continue;
			}
			MethodInfo method = FindMethod(behaviour.GetType(), methodName, args.Count, true);
			if (method == null)
			{
				continue;
			}
			found = true;
			ParameterInfo[] ps = method.GetParameters();
			var values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				values[i] = DecodeValue(args[i], ps[i].ParameterType);
			}
			Invoke(behaviour, method, values);
		}
		if (!found)
		{
			Debug.LogError("PhotonView " + view.viewID + ": no [PunRPC] method " + methodName + " with " + args.Count + " arguments");
		}
	}

	// ---- the main-thread side: PhotonMono.Update ----

	/// <summary>
	/// Handles what has arrived. While a request is unanswered and no answer came this frame, it waits
	/// for one (up to 5 s of wall time after the request), so each step of connecting and matchmaking
	/// takes one frame even when simulated time runs ahead of the wall clock.
	/// </summary>
	internal static void DispatchIncoming()
	{
		replied = false;
		while (true)
		{
			KeyValuePair<Link, JsonObject> item;
			if (incoming.TryDequeue(out item))
			{
				if (item.Key != link)
				{
					continue; // from a link that was closed since
				}
				try
				{
					Handle(item.Value);
				}
				catch (Exception e)
				{
					Debug.LogError("PhotonNetwork: " + e);
				}
				continue;
			}
			TimeSpan left = awaitUntil - DateTime.UtcNow;
			if (replied || !(awaitingLobby || awaitingRoom) || link == null || left <= TimeSpan.Zero)
			{
				return;
			}
			arrived.WaitOne(left);
		}
	}

	static void Handle(JsonObject msg)
	{
		switch ((string)msg["ev"])
		{
			case "lobby":
				roomList = DecodeRoomList(msg["rooms"] as JsonArray);
				replied |= awaitingLobby;
				awaitingLobby = false;
				if (!inLobby && currentRoom == null)
				{
					inLobby = true;
					SendCallback("OnJoinedLobby");
				}
				break;
			case "connectFailed":
				ResetState();
				replied = true;
				SendCallback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				break;
			case "lost":
				ResetState();
				replied = true;
				SendCallback("OnConnectionFail", DisconnectCause.DisconnectByServer);
				break;
			case "joined":
			{
				var r = (JsonObject)msg["room"];
				var joined = new Room((int)r["max"], (bool)r["visible"]);
				foreach (JsonNode p in (JsonArray)msg["players"])
				{
					int actor = (int)p["actor"];
					if (actor == (int)msg["actor"])
					{
						localPlayer.ID = actor;
						joined.players.Add(localPlayer);
					}
					else
					{
						joined.players.Add(new PhotonPlayer(false, actor, (string)p["nick"]));
					}
				}
				joined.masterActor = (int)msg["master"];
				currentRoom = joined;
				inLobby = false;
				RoomAnswered();
				SendCallback("OnJoinedRoom");
				break;
			}
			case "randomFailed":
				RoomAnswered();
				SendCallback("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, (string)msg["msg"] });
				break;
			case "createFailed":
				RoomAnswered();
				SendCallback("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, (string)msg["msg"] });
				break;
			case "joinFailed":
				RoomAnswered();
				SendCallback("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, (string)msg["msg"] });
				break;
			case "playerJoined":
			{
				if (currentRoom == null)
				{
					break;
				}
				var p = new PhotonPlayer(false, (int)msg["actor"], (string)msg["nick"]);
				currentRoom.players.Add(p);
				currentRoom.masterActor = (int)msg["master"];
				SendCallback("OnPhotonPlayerConnected", p);
				break;
			}
			case "playerLeft":
			{
				if (currentRoom == null)
				{
					break;
				}
				PhotonPlayer p = FindPlayer((int)msg["actor"]);
				currentRoom.masterActor = (int)msg["master"];
				if (p != null)
				{
					currentRoom.players.Remove(p);
					SendCallback("OnPhotonPlayerDisconnected", p);
				}
				break;
			}
			case "nick":
			{
				PhotonPlayer p = currentRoom == null ? null : FindPlayer((int)msg["actor"]);
				if (p != null && !p.IsLocal)
				{
					p.SetNickFromRelay((string)msg["nick"]);
				}
				break;
			}
			case "visible":
				if (currentRoom != null)
				{
					currentRoom.SetVisible((bool)msg["visible"]);
				}
				break;
			case "rpc":
				if (currentRoom != null)
				{
					ReceiveRpc((int)msg["view"], (string)msg["method"], (JsonArray)msg["args"]);
				}
				break;
		}
	}

	static void ReceiveRpc(int viewID, string methodName, JsonArray args)
	{
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (view != null && view.viewID == viewID)
			{
				InvokeRpc(view, methodName, args);
				return;
			}
		}
		Debug.LogWarning("PhotonNetwork: RPC " + methodName + " for missing view " + viewID + " dropped");
	}

	static PhotonPlayer FindPlayer(int actor)
	{
		foreach (PhotonPlayer p in currentRoom.players)
		{
			if (p.ID == actor)
			{
				return p;
			}
		}
		return null;
	}

	static void RoomAnswered()
	{
		replied |= awaitingRoom;
		awaitingRoom = false;
	}

	static void ResetState()
	{
		awaitingLobby = false;
		awaitingRoom = false;
		link = null;
		inLobby = false;
		currentRoom = null;
		localPlayer.ID = -1;
		roomList = new RoomInfo[0];
	}

	static bool CanEnterRoom(string operation)
	{
		EnsureMono();
		if (link == null || !inLobby || currentRoom != null)
		{
			Debug.LogError("PhotonNetwork." + operation + " failed: " + (currentRoom != null ? "already in a room" : "not connected to the lobby"));
			return false;
		}
		return true;
	}

	/// <summary>Calls the callback on every active MonoBehaviour that has it (any visibility, with or without the argument).</summary>
	static void SendCallback(string name, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null)
			{
				continue; // destroyed by an earlier callback
			}
			MethodInfo method = FindMethod(behaviour.GetType(), name, args.Length, false);
			if (method == null && args.Length > 0)
			{
				method = FindMethod(behaviour.GetType(), name, 0, false);
			}
			if (method != null)
			{
				Invoke(behaviour, method, method.GetParameters().Length == 0 ? null : args);
			}
		}
	}

	static MethodInfo FindMethod(Type type, string name, int argCount, bool rpcOnly)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name == name && m.GetParameters().Length == argCount && (!rpcOnly || m.IsDefined(typeof(PunRPC), true)))
				{
					return m;
				}
			}
		}
		return null;
	}

	static void Invoke(object target, MethodInfo method, object[] args)
	{
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			// As Unity: the exception is logged and the frame goes on.
			Debug.LogError(method.DeclaringType.Name + "." + method.Name + ": " + e.InnerException);
		}
	}

	// ---- values ----

	static JsonNode EncodeValue(object value)
	{
		if (value == null)
		{
			return null;
		}
		if (value is Enum)
		{
			return JsonValue.Create(Convert.ToInt64(value));
		}
		return JsonSerializer.SerializeToNode(value, value.GetType());
	}

	static object DecodeValue(JsonNode node, Type type)
	{
		if (node == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type.IsEnum)
		{
			return Enum.ToObject(type, node.GetValue<long>());
		}
		if (type == typeof(object))
		{
			JsonElement e = node.Deserialize<JsonElement>();
			switch (e.ValueKind)
			{
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number: return e.TryGetInt32(out int i) ? (object)i : e.GetDouble();
				default: return e.GetRawText();
			}
		}
		return node.Deserialize(type);
	}

	static JsonObject EncodeTable(ExitGames.Client.Photon.Hashtable table)
	{
		var obj = new JsonObject();
		if (table != null)
		{
			foreach (KeyValuePair<object, object> pair in table)
			{
				obj[pair.Key.ToString()] = EncodeValue(pair.Value);
			}
		}
		return obj;
	}

	static RoomInfo[] DecodeRoomList(JsonArray rooms)
	{
		var list = new List<RoomInfo>();
		if (rooms != null)
		{
			foreach (JsonNode r in rooms)
			{
				list.Add(new RoomInfo((int)r["max"], (int)r["count"], (bool)r["visible"]));
			}
		}
		return list.ToArray();
	}

	// ---- the link ----

	/// <summary>Sends a request whose answer (joined or failed) the next frame waits for.</summary>
	static bool Request(JsonObject message)
	{
		if (!Send(message))
		{
			return false;
		}
		awaitingRoom = true;
		awaitUntil = DateTime.UtcNow.AddSeconds(ReplyTimeoutSeconds);
		return true;
	}

	static bool Send(JsonObject message)
	{
		Link l = link;
		if (l == null)
		{
			return false;
		}
		string line = message.ToJsonString();
		lock (l.sendLock)
		{
			if (l.writer == null || l.closed)
			{
				return false;
			}
			try
			{
				l.writer.Write(line + "\n");
				l.writer.Flush();
				return true;
			}
			catch (Exception)
			{
				return false; // the reader sees the loss and reports it
			}
		}
	}

	/// <summary>The reader thread: connect, say hello, then queue every line the relay sends.</summary>
	static void ReadLoop(Link l, string host, int port, string version)
	{
		StreamReader reader;
		try
		{
			var tcp = new TcpClient(host == "localhost" ? "127.0.0.1" : host, port);
			tcp.NoDelay = true;
			NetworkStream stream = tcp.GetStream();
			lock (l.sendLock)
			{
				l.tcp = tcp;
				if (l.closed)
				{
					tcp.Close();
					return;
				}
				l.writer = new StreamWriter(stream, new UTF8Encoding(false));
				l.writer.Write(new JsonObject { ["op"] = "hello", ["version"] = version }.ToJsonString() + "\n");
				l.writer.Flush();
			}
			reader = new StreamReader(stream, new UTF8Encoding(false));
		}
		catch (Exception e)
		{
			if (!l.closed)
			{
				incoming.Enqueue(new KeyValuePair<Link, JsonObject>(l, new JsonObject { ["ev"] = "connectFailed", ["msg"] = e.Message }));
				arrived.Set();
			}
			return;
		}
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Length > 0 && JsonNode.Parse(line) is JsonObject msg)
				{
					incoming.Enqueue(new KeyValuePair<Link, JsonObject>(l, msg));
					arrived.Set();
				}
			}
		}
		catch (Exception)
		{
			// closed by Disconnect, or the relay went away
		}
		if (!l.closed)
		{
			incoming.Enqueue(new KeyValuePair<Link, JsonObject>(l, new JsonObject { ["ev"] = "lost" }));
			arrived.Set();
		}
	}

	static void ReadAddress(out string host, out int port)
	{
		string address = Environment.GetEnvironmentVariable("LUDO_PHOTON");
		if (string.IsNullOrEmpty(address))
		{
			address = "localhost:5055";
		}
		int colon = address.LastIndexOf(':');
		host = colon > 0 ? address.Substring(0, colon) : address;
		if (colon < 0 || !int.TryParse(address.Substring(colon + 1), out port))
		{
			port = 5055;
		}
	}

	static void EnsureMono()
	{
		if (mono == null)
		{
			var go = new GameObject("PhotonMono");
			mono = go.AddComponent<PhotonMono>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
	}
}

/// <summary>The hidden object whose Update hands the relay's messages to the game, in frames.</summary>
internal sealed class PhotonMono : MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.DispatchIncoming();
	}
}
