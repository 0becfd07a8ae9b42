// Console stand-in for the game's servers: its web API (players and training tickets from accounts.json)
// and the Photon relay (rooms, buffered events, player lists), both on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Server
{
    public static class Servers
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), int.Parse(args[1]), args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "accounts.json"));
            Console.WriteLine("web API on 127.0.0.1:" + args[0] + ", Photon relay on 127.0.0.1:" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int apiPort, int photonPort, string accountsPath)
        {
            var accounts = JsonDocument.Parse(File.ReadAllText(accountsPath)).RootElement;
            var tickets = new HashSet<string>(accounts.GetProperty("tickets").EnumerateArray().Select(t => t.GetString()));
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + apiPort + "/");
            http.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    var context = http.GetContext();
                    lock (tickets) Answer(context, accounts, tickets);
                }
            });
            var relay = new TcpListener(IPAddress.Loopback, photonPort);
            relay.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    var client = new Client(relay.AcceptTcpClient());
                    new Thread(client.Serve) { IsBackground = true }.Start();
                }
            });
        }

        static void Answer(HttpListenerContext context, JsonElement accounts, HashSet<string> tickets)
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            var path = context.Request.Url.AbsolutePath;
            string body = null;
            if (path == "/api/customGame")
            {
                var player = accounts.GetProperty("players").EnumerateArray().Where(p => p.GetProperty("Id").GetString() == form["id"]).ToList();
                if (player.Count > 0) body = player[0].GetRawText();
            }
            else if (path.StartsWith("/api/game/training/"))
                body = tickets.Remove(path.Substring("/api/game/training/".Length)) ? "{\"ok\":true,\"token\":\"" + Guid.NewGuid().ToString("N") + "\"}" : "{\"ok\":false}";
            else if (path == "/api/game/training")
            {
                Console.WriteLine("result: " + string.Join(", ", form.AllKeys.Select(k => k + "=" + form[k])) + "; Authorization: " + context.Request.Headers["Authorization"]);
                body = "{\"ok\":true}";
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            var bytes = Encoding.UTF8.GetBytes(body ?? "{}");
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        class Room
        {
            public List<Client> clients = new List<Client>();
            public List<(int view, string line)> buffer = new List<(int, string)>();
            public int lastActor;
            public string name;
        }

        static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

        class Client
        {
            readonly TcpClient connection;
            readonly StreamWriter writer;
            Room room;
            int actor;

            public Client(TcpClient connection)
            {
                this.connection = connection;
                writer = new StreamWriter(connection.GetStream()) { AutoFlush = true };
            }

            void Send(string line)
            {
                try { writer.WriteLine(line); }
                catch (IOException) { }
            }

            void Tell(string op) => room.clients.ForEach(c => c.Send(JsonSerializer.Serialize(new { op = c == this ? op : op == "joined" ? "entered" : op, actor, players = room.clients.Select(p => p.actor) })));

            public void Serve()
            {
                var reader = new StreamReader(connection.GetStream());
                try
                {
                    for (string line; (line = reader.ReadLine()) != null;)
                        lock (rooms) Handle(line, JsonDocument.Parse(line).RootElement);
                }
                catch (IOException) { }
                lock (rooms)
                {
                    if (room == null) return;
                    room.clients.Remove(this);
                    Tell("left");
                    if (room.clients.Count == 0) rooms.Remove(room.name);
                }
            }

            void Handle(string line, JsonElement message)
            {
                if (message.GetProperty("op").GetString() == "join")
                {
                    var name = message.GetProperty("room").GetString();
                    var joining = rooms.TryGetValue(name, out var r) ? r : rooms[name] = new Room { name = name };
                    if (joining.clients.Count >= message.GetProperty("max").GetInt32())
                    {
                        Send("{\"op\":\"joinFailed\"}");
                        return;
                    }
                    room = joining;
                    actor = ++room.lastActor;
                    room.buffer.ForEach(e => Send(e.line));
                    room.clients.Add(this);
                    Tell("joined");
                    return;
                }
                if (room == null) return;
                var data = message.GetProperty("data");
                var view = data.GetProperty("view").GetInt32();
                if (data.GetProperty("kind").GetString() == "destroy") room.buffer.RemoveAll(e => e.view == view);
                else if (message.GetProperty("buffer").GetBoolean()) room.buffer.Add((view, line));
                var toAll = message.GetProperty("to").GetString() == "all";
                room.clients.Where(c => toAll || c != this).ToList().ForEach(c => c.Send(line));
            }
        }
    }
}
