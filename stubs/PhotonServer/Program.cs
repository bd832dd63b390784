// Stand-in for the Photon cloud: a small relay on loopback that keeps rooms and passes RPCs between the PUN stand-in clients.
//
// Protocol: one JSON object per line, both ways, over TCP.
// Client -> relay ("op"):
//   hello {version}                                  -> lobby {rooms:[{max,count,visible}]}
//   random {max, props, nick}                        -> joined | randomFailed {msg}
//   create {name|null, max, props, lobbyProps, nick} -> joined | createFailed {msg}
//   join {name, nick}                                -> joined | joinFailed {msg}
//   leave | nick {nick} | visible {visible} | rpc {view, method, args}
// Relay -> client ("ev"):
//   joined {room:{max,visible}, players:[{actor,nick}], actor, master}
//   playerJoined {actor, nick, master} | playerLeft {actor, master} | nick {actor, nick}
//   visible {visible} | rpc {actor, view, method, args} | lobby {rooms} (to clients not in a room, on changes)
// A closed or broken connection is a leave.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

static class Program
{
	sealed class Client
	{
		public int id;
		public TcpClient tcp;
		public string version;
		public bool hello;
		public string nick = "";
		public Room room;
		public int actor;
		public readonly BlockingCollection<string> outbox = new BlockingCollection<string>();
	}

	sealed class Room
	{
		public string name, version;
		public int max;
		public bool visible = true;
		public JsonObject props = new JsonObject();
		public HashSet<string> lobbyProps = new HashSet<string>();
		public readonly List<Client> players = new List<Client>(); // join order; the first is the master
		public int lastActor;
	}

	static readonly object gate = new object(); // guards everything below
	static readonly List<Room> rooms = new List<Room>();
	static readonly List<Client> clients = new List<Client>();
	static int lastClientId, lastRoomId;

	static int Main(string[] args)
	{
		string address = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("LUDO_PHOTON");
		if (string.IsNullOrEmpty(address))
		{
			address = "localhost:5055";
		}
		int colon = address.LastIndexOf(':');
		string host = colon > 0 ? address.Substring(0, colon) : address;
		int port;
		if (colon < 0 || !int.TryParse(address.Substring(colon + 1), out port))
		{
			port = 5055;
		}
		IPAddress ip;
		if (host == "localhost" || !IPAddress.TryParse(host, out ip))
		{
			ip = IPAddress.Loopback;
		}

		var listener = new TcpListener(ip, port);
		try
		{
			listener.Start();
		}
		catch (SocketException e)
		{
			Console.Error.WriteLine("PhotonServer: can't listen on " + ip + ":" + port + ": " + e.Message);
			return 1;
		}
		Console.WriteLine("PhotonServer listening on " + ip + ":" + ((IPEndPoint)listener.LocalEndpoint).Port);
		while (true)
		{
			TcpClient tcp = listener.AcceptTcpClient();
			tcp.NoDelay = true;
			var c = new Client { tcp = tcp };
			lock (gate)
			{
				c.id = ++lastClientId;
				clients.Add(c);
			}
			new Thread(() => Serve(c)) { IsBackground = true, Name = "client " + c.id }.Start();
			new Thread(() => Write(c)) { IsBackground = true, Name = "writer " + c.id }.Start();
		}
	}

	/// <summary>Reads a client's lines until it goes; then it leaves its room.</summary>
	static void Serve(Client c)
	{
		try
		{
			var reader = new StreamReader(c.tcp.GetStream(), new UTF8Encoding(false));
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JsonObject msg;
				try
				{
					msg = JsonNode.Parse(line) as JsonObject;
				}
				catch (Exception)
				{
					msg = null;
				}
				if (msg == null)
				{
					Console.Error.WriteLine("client " + c.id + ": bad line ignored");
					continue;
				}
				lock (gate)
				{
					Handle(c, msg);
				}
			}
		}
		catch (Exception)
		{
			// abrupt disconnect
		}
		lock (gate)
		{
			Leave(c);
			clients.Remove(c);
		}
		c.outbox.CompleteAdding();
		try { c.tcp.Close(); } catch (Exception) { }
	}

	/// <summary>Sends a client's queued lines, so a slow client never holds up the others.</summary>
	static void Write(Client c)
	{
		try
		{
			var writer = new StreamWriter(c.tcp.GetStream(), new UTF8Encoding(false));
			foreach (string line in c.outbox.GetConsumingEnumerable())
			{
				writer.Write(line + "\n");
				if (c.outbox.Count == 0)
				{
					writer.Flush();
				}
			}
		}
		catch (Exception)
		{
			try { c.tcp.Close(); } catch (Exception) { } // the reader sees it and cleans up
		}
	}

	static void Send(Client c, JsonObject msg)
	{
		try
		{
			c.outbox.Add(msg.ToJsonString());
		}
		catch (InvalidOperationException)
		{
			// already gone
		}
	}

	static void Handle(Client c, JsonObject msg)
	{
		switch ((string)msg["op"])
		{
			case "hello":
				c.version = (string)msg["version"] ?? "";
				c.hello = true;
				Send(c, LobbyMessage(c.version));
				break;
			case "random":
			{
				if (c.room != null)
				{
					Send(c, new JsonObject { ["ev"] = "randomFailed", ["msg"] = "already in a room" });
					break;
				}
				int max = (int)msg["max"];
				var expected = msg["props"] as JsonObject ?? new JsonObject();
				// The Photon cloud also leaves closed rooms out of random matchmaking; this relay
				// keeps no open or closed state, so only version, visibility, free places, the max
				// asked for and equal lobby-listed properties decide the match.
				Room match = rooms.FirstOrDefault(r => r.version == c.version && r.visible
					&& (r.max == 0 || r.players.Count < r.max) && (max == 0 || r.max == max)
					&& expected.All(p => r.lobbyProps.Contains(p.Key) && r.props[p.Key] != null && p.Value != null
						&& r.props[p.Key].ToJsonString() == p.Value.ToJsonString()));
				if (match == null)
				{
					Send(c, new JsonObject { ["ev"] = "randomFailed", ["msg"] = "No match found" });
					break;
				}
				c.nick = (string)msg["nick"] ?? "";
				Enter(c, match);
				break;
			}
			case "create":
			{
				string name = (string)msg["name"];
				if (c.room != null || (name != null && rooms.Any(r => r.name == name)))
				{
					Send(c, new JsonObject { ["ev"] = "createFailed", ["msg"] = c.room != null ? "already in a room" : "A room named " + name + " already exists" });
					break;
				}
				while (name == null || rooms.Any(r => r.name == name))
				{
					// A create without a name gets a relay-made name of the form room-N- plus
					// eight hex digits, where the Photon cloud would name the room with a GUID.
					name = "room-" + (++lastRoomId) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
				}
				var room = new Room { name = name, version = c.version, max = (int)msg["max"] };
				if (msg["props"] is JsonObject props)
				{
					room.props = (JsonObject)props.DeepClone();
				}
				if (msg["lobbyProps"] is JsonArray keys)
				{
					foreach (JsonNode k in keys)
					{
						room.lobbyProps.Add((string)k);
					}
				}
				rooms.Add(room);
				c.nick = (string)msg["nick"] ?? "";
				Console.WriteLine("room " + name + " created (max " + room.max + ")");
				Enter(c, room);
				break;
			}
			case "join":
			{
				string name = (string)msg["name"];
				Room room = rooms.FirstOrDefault(r => r.name == name && r.version == c.version);
				string why = c.room != null ? "already in a room"
					: room == null ? "No room named " + name
					: room.max != 0 && room.players.Count >= room.max ? "Room " + name + " is full" : null;
				if (why != null)
				{
					Send(c, new JsonObject { ["ev"] = "joinFailed", ["msg"] = why });
					break;
				}
				c.nick = (string)msg["nick"] ?? "";
				Enter(c, room);
				break;
			}
			case "leave":
				Leave(c);
				break;
			case "nick":
				c.nick = (string)msg["nick"] ?? "";
				if (c.room != null)
				{
					ToOthers(c, new JsonObject { ["ev"] = "nick", ["actor"] = c.actor, ["nick"] = c.nick });
				}
				break;
			case "visible":
				if (c.room != null)
				{
					c.room.visible = (bool)msg["visible"];
					ToOthers(c, new JsonObject { ["ev"] = "visible", ["visible"] = c.room.visible });
					UpdateLobby();
				}
				break;
			case "rpc":
				if (c.room != null)
				{
					ToOthers(c, new JsonObject
					{
						["ev"] = "rpc",
						["actor"] = c.actor,
						["view"] = msg["view"]?.DeepClone(),
						["method"] = msg["method"]?.DeepClone(),
						["args"] = msg["args"]?.DeepClone() ?? new JsonArray()
					});
				}
				break;
			default:
				Console.Error.WriteLine("client " + c.id + ": unknown op ignored");
				break;
		}
	}

	static void Enter(Client c, Room room)
	{
		c.room = room;
		c.actor = ++room.lastActor;
		room.players.Add(c);
		int master = room.players[0].actor;
		ToOthers(c, new JsonObject { ["ev"] = "playerJoined", ["actor"] = c.actor, ["nick"] = c.nick, ["master"] = master });
		var players = new JsonArray();
		foreach (Client p in room.players)
		{
			players.Add(new JsonObject { ["actor"] = p.actor, ["nick"] = p.nick });
		}
		Send(c, new JsonObject
		{
			["ev"] = "joined",
			["room"] = new JsonObject { ["max"] = room.max, ["visible"] = room.visible },
			["players"] = players,
			["actor"] = c.actor,
			["master"] = master
		});
		Console.WriteLine("client " + c.id + " joined room " + room.name + " as actor " + c.actor + " (" + room.players.Count + "/" + room.max + ")");
		UpdateLobby();
	}

	static void Leave(Client c)
	{
		Room room = c.room;
		if (room == null)
		{
			return;
		}
		room.players.Remove(c);
		c.room = null;
		Console.WriteLine("client " + c.id + " left room " + room.name + " (" + room.players.Count + "/" + room.max + ")");
		if (room.players.Count == 0)
		{
			rooms.Remove(room);
		}
		else
		{
			var left = new JsonObject { ["ev"] = "playerLeft", ["actor"] = c.actor, ["master"] = room.players[0].actor };
			foreach (Client p in room.players)
			{
				Send(p, (JsonObject)left.DeepClone());
			}
		}
		UpdateLobby();
	}

	static void ToOthers(Client c, JsonObject msg)
	{
		foreach (Client p in c.room.players)
		{
			if (p != c)
			{
				Send(p, (JsonObject)msg.DeepClone());
			}
		}
	}

	/// <summary>The room list, as the lobby shows it: visible rooms of the same game version.</summary>
	static JsonObject LobbyMessage(string version)
	{
		var list = new JsonArray();
		foreach (Room r in rooms)
		{
			if (r.visible && r.version == version)
			{
				// Rooms are listed without their names or custom properties, unlike the Photon
				// cloud's room list, which carries each room's name and its lobby-listed
				// properties.
				list.Add(new JsonObject { ["max"] = r.max, ["count"] = r.players.Count, ["visible"] = r.visible });
			}
		}
		return new JsonObject { ["ev"] = "lobby", ["rooms"] = list };
	}

	static void UpdateLobby()
	{
		foreach (Client c in clients)
		{
			if (c.hello && c.room == null)
			{
				Send(c, LobbyMessage(c.version));
			}
		}
	}
}
