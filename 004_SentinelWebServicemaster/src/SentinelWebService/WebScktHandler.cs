using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace SentinelWebService
{
    /// <summary>
    /// The web socket server on <see cref="Config.WebSocketUri"/>: it accepts local clients and sends them
    /// the messages of the <see cref="MessageQueue"/> (the session events as JSON) as text messages.
    /// It answers the opening handshake (RFC 6455) itself on a TCP listener, since HttpListener cannot
    /// accept web sockets everywhere.
    /// </summary>
    public static class WebScktHandler
    {
        /// <summary>
        /// Guards clients. Each reader copies the list under the lock and does its socket I/O
        /// outside it, so a slow close or send never holds the lock.
        /// </summary>
        private static readonly object clientsLock = new object();
        private static readonly List<WebSocket> clients = new List<WebSocket>();
        private const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private static TcpListener listener;
        /// <summary>
        /// Volatile because the accept, receive and send threads read these flags while other
        /// threads set them.
        /// </summary>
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
        /// <exception cref="SocketException">the web socket port cannot be listened on</exception>
        public static void Start()
        {
            if (running)
            {
                return;
            }
            string uri = Config.Instance.WebSocketUri;
            Log.Debug("WebScktHandler::Start() - WebSocketURI is: {0}", uri);

            // The URI is an HttpListener prefix, http://*:port/: listen on the port on every address.
            string port = uri.TrimEnd('/');
            port = port.Substring(port.LastIndexOf(':') + 1);
            listener = new TcpListener(IPAddress.Any, Convert.ToInt32(port));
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
            // Stays true until every socket is closed. The finally resets it even when closing
            // throws.
            stopping = true;
            try
            {
                WebSocket[] connected;
                lock (clientsLock)
                {
                    // The list is emptied under the lock but closed outside it, because each close
                    // may wait up to 5 seconds.
                    connected = clients.ToArray();
                    clients.Clear();
                }
                foreach (WebSocket socket in connected)
                {
                    Close(socket);
                }

                if (stopListening && running)
                {
                    // running is cleared before the listener stops. The AcceptTcpClient call that
                    // this interrupts then throws, and Accept takes that as shutdown and returns
                    // instead of logging an error.
                    running = false;
                    listener.Stop();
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
                    // The wait is bounded so a client that does not answer cannot hold up Stop.
                    // The socket is disposed either way.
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
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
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
                // Each client gets its own thread because Open blocks in Receive until that client
                // closes.
                new Thread(() => Open(client)) { IsBackground = true, Name = "WebSocket receiver" }.Start();
            }
        }

        /// <summary>
        /// Answers the opening handshake of a client, then reads from it until it closes.
        /// </summary>
        private static void Open(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                IPEndPoint remote = (IPEndPoint)client.Client.RemoteEndPoint;
                Dictionary<string, string> headers = ReadRequestHeaders(stream);
                string key;
                // Only clients on the local machine are accepted. Others get 403 after their
                // request has been read.
                if (!IPAddress.IsLoopback(remote.Address))
                {
                    Log.Error("WebScktHandler::Open() - Request arrives from an unauthorized origin");
                    Respond(stream, "403 Forbidden", null);
                }
                else if (headers == null || !headers.TryGetValue("sec-websocket-key", out key)
                    || !headers.TryGetValue("upgrade", out string upgrade) || !upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase))
                {
                    Respond(stream, "400 Bad Request", null);
                }
                else
                {
                    string accept;
                    using (SHA1 sha1 = SHA1.Create())
                    {
                        // This is the accept value the protocol requires: SHA-1 of the trimmed key
                        // plus the fixed GUID, in base64. A client rejects the upgrade if it does
                        // not match.
                        accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Trim() + HandshakeGuid)));
                    }
                    Respond(stream, "101 Switching Protocols", "Upgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n");

                    // true makes this the server side of the connection. A keep-alive is sent
                    // every 30 seconds.
                    WebSocket socket = WebSocketProtocol.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30));
                    Log.Info("WebScktHandler::Open() - Web socket client connected from port {0}", remote.Port);
                    lock (clientsLock)
                    {
                        // The socket joins the list only after the 101 response, so the sender
                        // never writes frames before the handshake is complete.
                        clients.Add(socket);
                    }
                    Receive(socket);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - WebScktHandler::Open()");
            }
            client.Close();
        }

        /// <summary>
        /// Reads the request line and headers of the handshake; the names of the headers in lower case.
        /// </summary>
        /// <returns>the headers, or null when the request is not a GET request</returns>
        private static Dictionary<string, string> ReadRequestHeaders(Stream stream)
        {
            StringBuilder text = new StringBuilder();
            // Reads one byte at a time so that no byte of the first frame is consumed past the
            // blank line. Reading stops at 16384 characters even without the blank line.
            while (text.Length < 16384 && !text.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                text.Append((char)b);
            }

            // Splitting drops the empty entries left by the final blank line.
            string[] lines = text.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0 || !lines[0].StartsWith("GET ", StringComparison.Ordinal))
            {
                return null;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    // A header that appears again overwrites the earlier value. Lines with no
                    // colon, or a colon at the start, are skipped.
                    headers[lines[i].Substring(0, colon).Trim().ToLowerInvariant()] = lines[i].Substring(colon + 1).Trim();
                }
            }
            return headers;
        }

        private static void Respond(Stream stream, string status, string headers)
        {
            // Without extra headers the reply has an empty body and announces that the connection
            // closes.
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + (headers ?? "Content-Length: 0\r\nConnection: close\r\n") + "\r\n");
            stream.Write(response, 0, response.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads the client's messages (they are ignored) until it closes the socket.
        /// </summary>
        private static void Receive(WebSocket socket)
        {
            // A message longer than the buffer arrives over several receives. That is harmless
            // here because the content is never read.
            byte[] buffer = new byte[1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // Answers the client's close frame so that its close handshake completes.
                        socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(5000);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug("WebScktHandler::Receive() - {0}", e.Message);
            }
            // Runs however the loop ends. If Stop has already emptied the list, Remove does
            // nothing.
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
                // Messages are only dequeued while a client is connected, so events stay queued
                // while there are none.
                string message = connected.Length > 0 ? MessageQueue.Instance.RemoveMessage() : null;
                if (message == null)
                {
                    Thread.Sleep(50);
                    continue;
                }

                // The message is encoded once and the same bytes go to every client.
                ArraySegment<byte> data = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
                foreach (WebSocket socket in connected)
                {
                    try
                    {
                        // Clients are served in turn, so the next client waits until this send
                        // completes.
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
