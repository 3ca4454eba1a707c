// Replacement for BestHTTP's Socket.IO client: events travel over one WebSocket to the game's server stand-in as plain JSON text messages, {"event":"name","args":[...]} (with "ack":n when the sender wants an answer, answered by {"ack":n,"args":[...]}); handlers run on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BestHTTP.SocketIO
{
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
	public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);

	/// <summary>The events the client raises itself (other events are named by the server).</summary>
	public enum SocketIOEventTypes
	{
		Connect = 0,
		Disconnect = 1,
		Error = 4,
	}

	public enum SocketIOErrors
	{
		/// <summary>The connection failed or broke.</summary>
		Internal = 4,
		/// <summary>An event handler threw.</summary>
		User = 5,
	}

	/// <summary>What an Error event carries as its first argument.</summary>
	public class Error
	{
		public SocketIOErrors Code;
		public string Message;

		public Error(SocketIOErrors code, string message)
		{
			Code = code;
			Message = message;
		}

		public override string ToString()
		{
			return string.Format("Code: {0} Message: \"{1}\"", Code, Message);
		}
	}

	/// <summary>One received message; Payload is its JSON text (null for the client's own events).</summary>
	public class Packet
	{
		public string Payload;

		public Packet(string payload)
		{
			Payload = payload;
		}
	}

	/// <summary>The default namespace ("/") of a SocketManager's connection.</summary>
	public class Socket
	{
		private readonly SocketManager manager;
		private readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

		internal Socket(SocketManager manager)
		{
			this.manager = manager;
		}

		public void On(SocketIOEventTypes type, SocketIOCallback callback)
		{
			On(EventName(type), callback);
		}

		public void On(string eventName, SocketIOCallback callback)
		{
			List<SocketIOCallback> list;
			if (!handlers.TryGetValue(eventName, out list))
				handlers[eventName] = list = new List<SocketIOCallback>();
			list.Add(callback);
		}

		/// <summary>Sends an event; callback runs with the server's answer. Sent as soon as the connection is open.</summary>
		public Socket Emit(string eventName, SocketIOAckCallback callback, params object[] args)
		{
			manager.Send(eventName, callback, args);
			return this;
		}

		internal static string EventName(SocketIOEventTypes type)
		{
			switch (type)
			{
				case SocketIOEventTypes.Connect: return "connect";
				case SocketIOEventTypes.Disconnect: return "disconnect";
				default: return "error";
			}
		}

		/// <summary>Runs the handlers of an event; a handler that throws raises an Error event (User).</summary>
		internal void Raise(string eventName, Packet packet, object[] args)
		{
			List<SocketIOCallback> list;
			if (!handlers.TryGetValue(eventName, out list))
				return;
			foreach (SocketIOCallback callback in list.ToArray())
			{
				try
				{
					callback(this, packet, args);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning("Socket.IO handler of '" + eventName + "' threw: " + e);
					if (eventName != "error")
						Raise("error", packet, new object[] { new Error(SocketIOErrors.User, e.Message) });
				}
			}
		}
	}

	public class SocketManager
	{
		private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		private readonly Uri uri;
		private BestHTTP.WebSocket.WebSocket transport;
		private readonly List<string> outgoing = new List<string>();
		private readonly Dictionary<int, SocketIOAckCallback> acks = new Dictionary<int, SocketIOAckCallback>();
		private int nextAck;

		/// <summary>The server address; http/https are taken as ws/wss.</summary>
		public SocketManager(Uri uri)
		{
			UriBuilder ws = new UriBuilder(uri);
			if (ws.Scheme == "http")
				ws.Scheme = "ws";
			else if (ws.Scheme == "https")
				ws.Scheme = "wss";
			this.uri = ws.Uri;
			Socket = new Socket(this);
		}

		public Socket Socket { get; private set; }

		/// <summary>Connects; Connect (or Error) is raised on a later frame.</summary>
		public void Open()
		{
			if (transport != null)
				return;
			BestHTTP.WebSocket.WebSocket ws = new BestHTTP.WebSocket.WebSocket(uri);
			transport = ws;
			ws.OnOpen = socket =>
			{
				if (transport != ws)
					return;
				foreach (string message in outgoing)
					ws.Send(message);
				outgoing.Clear();
				Socket.Raise("connect", new Packet(null), new object[0]);
			};
			ws.OnMessage = (socket, message) =>
			{
				if (transport == ws)
					Receive(message);
			};
			ws.OnClosed = (socket, code, message) =>
			{
				if (transport == ws)
					Lost();
			};
			ws.OnError = (socket, e) =>
			{
				if (transport != ws)
					return;
				Socket.Raise("error", new Packet(null), new object[] { new Error(SocketIOErrors.Internal, e.Message) });
				Lost();
			};
			ws.Open();
		}

		/// <summary>Closes the connection; Disconnect is raised at once and nothing more is received.</summary>
		public void Close()
		{
			if (transport == null)
				return;
			BestHTTP.WebSocket.WebSocket ws = transport;
			Lost();
			ws.Close();
		}

		private void Lost()
		{
			transport = null;
			outgoing.Clear();
			acks.Clear();
			Socket.Raise("disconnect", new Packet(null), new object[0]);
		}

		internal void Send(string eventName, SocketIOAckCallback callback, object[] args)
		{
			Dictionary<string, object> message = new Dictionary<string, object>();
			message["event"] = eventName;
			message["args"] = args ?? new object[0];
			if (callback != null)
			{
				int id = ++nextAck;
				acks[id] = callback;
				message["ack"] = id;
			}
			string text = JsonSerializer.Serialize<object>(message, writeOptions);
			if (transport != null && transport.IsOpen)
				transport.Send(text);
			else
				outgoing.Add(text);
		}

		private void Receive(string text)
		{
			object decoded;
			try
			{
				decoded = Decode(text);
			}
			catch (JsonException e)
			{
				UnityEngine.Debug.LogWarning("Socket.IO: bad message " + text + ": " + e.Message);
				return;
			}
			Dictionary<string, object> message = decoded as Dictionary<string, object>;
			if (message == null)
				return;
			object value;
			List<object> argList = message.TryGetValue("args", out value) ? value as List<object> : null;
			object[] args = argList != null ? argList.ToArray() : new object[0];
			Packet packet = new Packet(text);
			if (message.TryGetValue("ack", out value) && !message.ContainsKey("event"))
			{
				int id = Convert.ToInt32(value);
				SocketIOAckCallback callback;
				if (acks.TryGetValue(id, out callback))
				{
					acks.Remove(id);
					callback(Socket, packet, args);
				}
				return;
			}
			string eventName = message.TryGetValue("event", out value) ? value as string : null;
			if (!string.IsNullOrEmpty(eventName))
				Socket.Raise(eventName, packet, args);
		}

		// JSON as BestHTTP hands it to handlers: objects as Dictionary<string, object>, arrays as
		// List<object>, numbers as double, strings, bools and null.
		private static object Decode(string text)
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
				return ToValue(doc.RootElement);
		}

		private static object ToValue(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> obj = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						obj[p.Name] = ToValue(p.Value);
					return obj;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToValue(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
