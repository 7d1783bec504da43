using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace SentinelWebService
{
    /// <summary>
    /// The web socket server on <see cref="Config.WebSocketUri"/>: it accepts local clients and sends them
    /// the messages of the <see cref="MessageQueue"/> (the session events as JSON) as text messages.
    /// </summary>
    public static class WebScktHandler
    {
        private static readonly object clientsLock = new object();
        private static readonly List<WebSocket> clients = new List<WebSocket>();
        private static HttpListener listener;
        private static volatile bool stopping;
        private static volatile bool running;

        /// <summary>
        /// True while the connected web sockets are being closed
        /// </summary>
        public static bool Stopping
        {
            get { return stopping; }
        }

        /// <summary>
        /// Starts listening for web socket clients and sending them the queued messages.
        /// </summary>
        /// <exception cref="HttpListenerException">the web socket port cannot be listened on</exception>
        public static void Start()
        {
            if (running)
            {
                return;
            }
            string uri = Config.Instance.WebSocketUri;
            Log.Debug("WebScktHandler::Start() - WebSocketURI is: {0}", uri);

            listener = new HttpListener();
            listener.Prefixes.Add(uri);
            listener.Start();
            running = true;

            new Thread(Accept) { IsBackground = true, Name = "WebSocket listener" }.Start();
            new Thread(SendMessages) { IsBackground = true, Name = "WebSocket sender" }.Start();
        }

        /// <summary>
        /// Closes the connected web sockets.
        /// </summary>
        /// <param name="stopListening">true to stop listening for new clients too</param>
        public static void Stop(bool stopListening)
        {
            stopping = true;
            try
            {
                WebSocket[] connected;
                lock (clientsLock)
                {
                    connected = clients.ToArray();
                    clients.Clear();
                }
                foreach (WebSocket socket in connected)
                {
                    Close(socket);
                }

                if (stopListening && running)
                {
                    running = false;
                    listener.Close();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - WebScktHandler::Stop()");
            }
            finally
            {
                stopping = false;
            }
        }

        private static void Close(WebSocket socket)
        {
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Session closed", CancellationToken.None).Wait(5000);
                }
            }
            catch (Exception e)
            {
                Log.Debug("WebScktHandler::Close() - {0}", e.Message);
            }
            socket.Dispose();
        }

        private static void Accept()
        {
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e)
                {
                    if (running)
                    {
                        Log.Error(e, "Exception - WebScktHandler::Accept()");
                        continue;
                    }
                    return;
                }

                try
                {
                    if (!context.Request.IsLocal)
                    {
                        Log.Error("WebScktHandler::Accept() - Request arrives from an unauthorized origin");
                        context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                        context.Response.Close();
                    }
                    else if (!context.Request.IsWebSocketRequest)
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                        context.Response.Close();
                    }
                    else
                    {
                        WebSocket socket = context.AcceptWebSocketAsync(null).Result.WebSocket;
                        Log.Info("WebScktHandler::Accept() - Web socket client connected from port {0}", context.Request.RemoteEndPoint.Port);
                        lock (clientsLock)
                        {
                            clients.Add(socket);
                        }
                        new Thread(() => Receive(socket)) { IsBackground = true, Name = "WebSocket receiver" }.Start();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Exception - WebScktHandler::Accept()");
                }
            }
        }

        /// <summary>
        /// Reads the client's messages (they are ignored) until it closes the socket.
        /// </summary>
        private static void Receive(WebSocket socket)
        {
            byte[] buffer = new byte[1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(5000);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug("WebScktHandler::Receive() - {0}", e.Message);
            }
            lock (clientsLock)
            {
                clients.Remove(socket);
            }
        }

        /// <summary>
        /// Sends the queued messages to the connected clients while there are any.
        /// </summary>
        private static void SendMessages()
        {
            while (running)
            {
                WebSocket[] connected;
                lock (clientsLock)
                {
                    connected = clients.ToArray();
                }
                string message = connected.Length > 0 ? MessageQueue.Instance.RemoveMessage() : null;
                if (message == null)
                {
                    Thread.Sleep(50);
                    continue;
                }

                ArraySegment<byte> data = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
                foreach (WebSocket socket in connected)
                {
                    try
                    {
                        socket.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Exception - WebScktHandler::SendMessages() - the client is dropped");
                        lock (clientsLock)
                        {
                            clients.Remove(socket);
                        }
                    }
                }
            }
        }
    }
}
