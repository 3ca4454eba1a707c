// Replacement for BestHTTP's WebSocket client: a System.Net.WebSockets.ClientWebSocket whose events (open, text message, close, error) are queued on the socket's thread and raised on the engine's frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	public class WebSocket
	{
		// Sockets that still have events to raise; EngineHost.Reset aborts them, as a new player run would.
		private static readonly List<WebSocket> live = new List<WebSocket>();
		private static bool hooked;

		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;

		private readonly Uri uri;
		private ClientWebSocket socket;
		private CancellationTokenSource cancel;
		private readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
		private readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
		private volatile bool finished;

		public WebSocket(Uri uri)
		{
			this.uri = uri;
		}

		public bool IsOpen
		{
			get { return socket != null && socket.State == WebSocketState.Open; }
		}

		/// <summary>Connects in the background; OnOpen or OnError follows on a later frame.</summary>
		public void Open()
		{
			if (socket != null)
				return;
			socket = new ClientWebSocket();
			cancel = new CancellationTokenSource();
			finished = false;
			Track(this);
			Task.Run(() => Receive(socket, cancel.Token));
		}

		/// <summary>Sends one text message; messages go out in the order they are sent.</summary>
		public void Send(string message)
		{
			if (!IsOpen)
				throw new InvalidOperationException("WebSocket is not open");
			ClientWebSocket ws = socket;
			byte[] data = Encoding.UTF8.GetBytes(message);
			CancellationToken token = cancel.Token;
			Task.Run(async () =>
			{
				await sending.WaitAsync();
				try
				{
					await ws.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, token);
				}
				catch (Exception e)
				{
					if (!token.IsCancellationRequested)
						Post(() => { if (OnError != null) OnError(this, e); });
				}
				finally
				{
					sending.Release();
				}
			});
		}

		/// <summary>Starts the closing handshake; OnClosed follows when the server answers it.</summary>
		public void Close()
		{
			if (socket == null || finished)
				return;
			ClientWebSocket ws = socket;
			if (ws.State != WebSocketState.Open && ws.State != WebSocketState.CloseReceived)
			{
				// Still connecting (or already broken): give up without a handshake.
				cancel.Cancel();
				return;
			}
			Task.Run(async () =>
			{
				await sending.WaitAsync();
				try
				{
					if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
						await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
				}
				catch (Exception)
				{
					ws.Abort();
				}
				finally
				{
					sending.Release();
				}
			});
		}

		private async Task Receive(ClientWebSocket ws, CancellationToken token)
		{
			try
			{
				await ws.ConnectAsync(uri, token);
				Post(() => { if (OnOpen != null) OnOpen(this); });
				byte[] buffer = new byte[8192];
				MemoryStream message = new MemoryStream();
				while (true)
				{
					WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), token);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
						string reason = result.CloseStatusDescription ?? string.Empty;
						if (ws.State == WebSocketState.CloseReceived)
							await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						Post(() => { if (OnClosed != null) OnClosed(this, code, reason); });
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
						continue;
					string text = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					if (result.MessageType == WebSocketMessageType.Text)
						Post(() => { if (OnMessage != null) OnMessage(this, text); });
				}
			}
			catch (Exception e)
			{
				if (!token.IsCancellationRequested)
					Post(() => { if (OnError != null) OnError(this, e); });
			}
			finally
			{
				finished = true;
			}
		}

		private void Post(Action raise)
		{
			events.Enqueue(raise);
		}

		// Frame loop side: raises what the socket thread queued; a socket that is done leaves the loop.
		private void Dispatch()
		{
			Action raise;
			while (events.TryDequeue(out raise))
				raise();
			if (finished && events.IsEmpty)
			{
				live.Remove(this);
				socket.Dispose();
			}
		}

		private void Abort()
		{
			cancel.Cancel();
			socket.Abort();
			socket.Dispose();
		}

		private static void Track(WebSocket ws)
		{
			if (!hooked)
			{
				hooked = true;
				EngineHost.OnFrame += DispatchAll;
				EngineHost.OnReset += AbortAll;
			}
			live.Add(ws);
		}

		private static void DispatchAll()
		{
			foreach (WebSocket ws in live.ToArray())
				ws.Dispatch();
		}

		private static void AbortAll()
		{
			foreach (WebSocket ws in live.ToArray())
				ws.Abort();
			live.Clear();
		}
	}
}
