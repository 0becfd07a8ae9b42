// Stand-in for Photon PUN 2's client: offline mode, and online play over one TCP connection to the relay in stubs/Server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool IsOpen, IsVisible;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public enum DisconnectCause { None, ExceptionOnConnect, ServerTimeout, DisconnectByClientLogic }
}

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

    public enum RpcTarget { All, AllBuffered, AllViaServer, AllBufferedViaServer }

    public class PhotonStream
    {
        public bool IsWriting;
        public void SendNext(object obj) { }
        public object ReceiveNext() => null;
    }

    public struct PhotonMessageInfo { }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
    }

    public static class PunExtensions
    {
        public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        internal Player owner;
        public Player Owner => owner ?? PhotonNetwork.MasterClient;
        public bool IsMine => PhotonNetwork.OfflineMode || (owner != null ? owner == PhotonNetwork.LocalPlayer : PhotonNetwork.IsMasterClient);

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            bool viaServer = target >= RpcTarget.AllViaServer, buffered = target == RpcTarget.AllBuffered || target == RpcTarget.AllBufferedViaServer;
            if (PhotonNetwork.OfflineMode || !viaServer) Run(methodName, parameters);
            PhotonNetwork.Send(viaServer ? "all" : "others", buffered, new { kind = "rpc", view = ViewID, method = methodName, args = parameters });
        }

        /// <summary>Calls the [PunRPC] methods of that name on this GameObject whose parameters the arguments fit.</summary>
        internal void Run(string methodName, object[] args)
        {
            var called = false;
            foreach (var b in GetComponents<MonoBehaviour>())
                foreach (var m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == methodName && m.IsDefined(typeof(PunRPC))))
                {
                    var ps = m.GetParameters();
                    var values = ps.Length == args.Length ? ps.Select((p, i) => Fit(args[i], p.ParameterType)).ToArray() : null;
                    if (values == null || values.Contains(Unfit)) continue;
                    called = true;
                    try { m.Invoke(b, values); }
                    catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                }
            if (!called) Debug.LogError("PhotonView with ID " + ViewID + " has no RPC method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + string.Join(", ", args.Select(a => a is JsonElement e ? e.ValueKind.ToString() : a?.GetType().Name)));
        }

        static readonly object Unfit = new object();

        static object Fit(object arg, Type type)
        {
            try { arg = arg is JsonElement e ? e.Deserialize(type) : arg; }
            catch (Exception) { return Unfit; }
            return arg == null ? (type.IsValueType ? Unfit : null) : type.IsInstanceOfType(arg) ? arg : Unfit;
        }
    }

    /// <summary>The owner sends its transform to the others ten times a second.</summary>
    public class PhotonTransformView : MonoBehaviourPun
    {
        float next;

        void Update()
        {
            if (PhotonNetwork.OfflineMode || !photonView.IsMine || Time.time < next) return;
            next = Time.time + 0.1f;
            PhotonNetwork.Send("others", false, new { kind = "tf", view = photonView.ViewID, pos = PhotonNetwork.Floats(transform.position), rot = PhotonNetwork.Floats(transform.rotation) });
        }
    }

    class PhotonHandler : MonoBehaviour
    {
        void Update()
        {
            while (PhotonNetwork.inbox.TryDequeue(out var action)) action();
        }
    }

    public static class PhotonNetwork
    {
        internal static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static readonly Dictionary<int, Player> actors = new Dictionary<int, Player>();
        static StreamWriter writer;
        static TcpClient connection;
        static bool inLobby, inRoom;
        static int lastView;
        static GameObject handler;

        public static bool OfflineMode { get; set; }
        public static bool IsConnected { get; private set; }
        public static Player LocalPlayer { get; private set; }
        public static Player[] PlayerList { get; private set; } = new Player[0];
        public static Player MasterClient => PlayerList.FirstOrDefault();
        public static bool IsMasterClient => inRoom && MasterClient == LocalPlayer;

        static Player Actor(int number) => actors.TryGetValue(number, out var p) ? p : actors[number] = new Player { ActorNumber = number };

        static void Callback(Action<MonoBehaviourPunCallbacks> call) => inbox.Enqueue(() => Dispatch(call));

        static void Dispatch(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (var target in Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                try { call(target); }
                catch (Exception e) { Debug.LogError(e); }
        }

        public static void ConnectUsingSettings()
        {
            if (handler == null)
            {
                handler = new GameObject("PhotonMono");
                handler.AddComponent<PhotonHandler>();
                Object.DontDestroyOnLoad(handler);
            }
            Disconnect();
            inLobby = inRoom = false;
            PlayerList = new Player[0];
            if (!OfflineMode)
            {
                try
                {
                    var server = Environment.GetEnvironmentVariable("PHOTON_SERVER").Split(':');
                    connection = new TcpClient(server[0], int.Parse(server[1]));
                }
                catch (Exception e)
                {
                    Debug.LogError("Connect failed: " + e.Message);
                    Callback(c => c.OnDisconnected(DisconnectCause.ExceptionOnConnect));
                    return;
                }
                var mine = connection;
                var stream = connection.GetStream();
                writer = new StreamWriter(stream) { AutoFlush = true };
                var reader = new StreamReader(stream);
                new Thread(() =>
                {
                    try
                    {
                        for (string line; (line = reader.ReadLine()) != null;)
                        {
                            var message = JsonDocument.Parse(line).RootElement.Clone();
                            inbox.Enqueue(() => { if (connection == mine) Receive(message); });
                        }
                    }
                    catch (Exception) { }
                    inbox.Enqueue(() => { if (connection == mine) Lost(); });
                }) { IsBackground = true }.Start();
            }
            else LocalPlayer = Actor(1);
            IsConnected = true;
            Callback(c => c.OnConnectedToMaster());
        }

        public static void JoinLobby()
        {
            inLobby = true;
            Callback(c => c.OnJoinedLobby());
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (!OfflineMode)
            {
                Send(new { op = "join", room = roomName, max = roomOptions.MaxPlayers });
                return true;
            }
            inRoom = true;
            PlayerList = new[] { LocalPlayer };
            Callback(c => c.OnJoinedRoom());
            return true;
        }

        public static void Disconnect()
        {
            if (IsConnected) Callback(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            IsConnected = false;
            connection?.Close();
            connection = null;
            writer = null;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            var id = LocalPlayer.ActorNumber * 1000 + ++lastView;
            Send("others", true, new { kind = "inst", prefab = prefabName, view = id, owner = LocalPlayer.ActorNumber, pos = Floats(position), rot = Floats(rotation) });
            return Build(prefabName, position, rotation, id, LocalPlayer);
        }

        static GameObject Build(string prefabName, Vector3 position, Quaternion rotation, int id, Player owner) =>
            Object.Instantiate(Resources.Load(prefabName, typeof(GameObject)) as GameObject, position, rotation, null, go =>
            {
                var view = go.GetComponent<PhotonView>();
                view.ViewID = id;
                view.owner = owner;
            });

        public static void Destroy(GameObject targetGo)
        {
            var view = targetGo.GetComponent<PhotonView>();
            Send("others", false, new { kind = "destroy", view = view.ViewID });
            Object.Destroy(targetGo);
        }

        internal static float[] Floats(Vector3 v) => new[] { v.x, v.y, v.z };
        internal static float[] Floats(Quaternion q) => new[] { q.x, q.y, q.z, q.w };

        internal static void Send(string to, bool buffer, object data)
        {
            if (!OfflineMode) Send(new { op = "event", to, buffer, data });
        }

        static void Send(object message)
        {
            try { writer?.WriteLine(JsonSerializer.Serialize(message)); }
            catch (Exception e) { Debug.LogError("Send failed: " + e.Message); }
        }

        static void Lost()
        {
            if (inRoom) Dispatch(c => c.OnLeftRoom());
            else if (inLobby) Dispatch(c => c.OnLeftLobby());
            inRoom = inLobby = IsConnected = false;
            writer = null;
            Dispatch(c => c.OnDisconnected(DisconnectCause.ServerTimeout));
        }

        static void Receive(JsonElement m)
        {
            var op = m.GetProperty("op").GetString();
            switch (op)
            {
                case "joinFailed":
                    Dispatch(c => c.OnJoinRoomFailed(32765, "Game full"));
                    return;
                case "event":
                    Event(m.GetProperty("data"));
                    return;
            }
            PlayerList = m.GetProperty("players").EnumerateArray().Select(a => Actor(a.GetInt32())).OrderBy(p => p.ActorNumber).ToArray();
            var actor = Actor(m.GetProperty("actor").GetInt32());
            if (op == "joined")
            {
                LocalPlayer = actor;
                inRoom = true;
                Dispatch(c => c.OnJoinedRoom());
            }
            else if (op == "entered") Dispatch(c => c.OnPlayerEnteredRoom(actor));
        }

        static void Event(JsonElement data)
        {
            var id = data.GetProperty("view").GetInt32();
            if (data.GetProperty("kind").GetString() == "inst")
            {
                Build(data.GetProperty("prefab").GetString(), Vector(data), Rotation(data), id, Actor(data.GetProperty("owner").GetInt32()));
                return;
            }
            var view = Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.ViewID == id);
            if (view == null) return;
            switch (data.GetProperty("kind").GetString())
            {
                case "rpc":
                    view.Run(data.GetProperty("method").GetString(), data.GetProperty("args").EnumerateArray().Cast<object>().ToArray());
                    break;
                case "destroy":
                    Object.Destroy(view.gameObject);
                    break;
                case "tf":
                    view.transform.position = Vector(data);
                    view.transform.rotation = Rotation(data);
                    break;
            }
        }

        static float[] Numbers(JsonElement data, string name) => data.GetProperty(name).EnumerateArray().Select(e => e.GetSingle()).ToArray();
        static Vector3 Vector(JsonElement data) { var p = Numbers(data, "pos"); return new Vector3(p[0], p[1], p[2]); }
        static Quaternion Rotation(JsonElement data) { var r = Numbers(data, "rot"); return new Quaternion { x = r[0], y = r[1], z = r[2], w = r[3] }; }
    }
}
