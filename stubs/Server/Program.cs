// Stand-in for the game server (not the real one): logs players in, keeps games in their lobby,
// passes chat on, prints the game events players send, and sends what its console is told to.
// The game's rules are not rebuilt. It also serves the stats web service from a JSON file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game;
using SymeRix.Event.Game.Event;
using SymeRix.Event.Game.Select;
using static SymeRix.Event.GameEvent;
using Type = SymeRix.Event.GameEvent.Type;

class Player
{
    public NetPeer peer;
    public UserInfo user;
    public Game game;
}

class Game
{
    public GameInfo info;
    public string pass;
    public Player owner;
    public List<Player> players = new List<Player>();
}

class Program : INetEventListener
{
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

    /// <summary>The class of each subtype's payload; null for none.</summary>
    static readonly Dictionary<(Type, byte), System.Type> Payloads = new Dictionary<(Type, byte), System.Type>
    {
        [(Type.GAME_EVENT, (byte)GameEventType.CARD_MOVE)] = typeof(CardMove),
        [(Type.GAME_EVENT, (byte)GameEventType.CARD_SELECT)] = typeof(CardSelect),
        [(Type.GAME_EVENT, (byte)GameEventType.OWN_CARD_SELECT)] = typeof(CardSelect),
        [(Type.GAME_EVENT, (byte)GameEventType.PLAYER_SELECT)] = typeof(CardSelect),
        [(Type.GAME_EVENT, (byte)GameEventType.PLAYER_SELECT_OWN)] = typeof(CardSelect),
        [(Type.GAME_EVENT, (byte)GameEventType.RESULT_INFO)] = typeof(ResultInfo),
        [(Type.GAME_EVENT, (byte)GameEventType.PLAYER_TIMER)] = typeof(PlayerTimer),
        [(Type.GAME_EVENT, (byte)GameEventType.LIFE_CHANGE)] = typeof(LifeChange),
        [(Type.GAME_EVENT, (byte)GameEventType.FULL_GAME_EVENT)] = typeof(FullGameInfo),
        [(Type.GAME_EVENT, (byte)GameEventType.PLAYER_DEATH)] = typeof(PlayerDeath),
        [(Type.GAME_EVENT, (byte)GameEventType.CARD_LIST_SELECT)] = typeof(CardListEvent),
        [(Type.GAME_EVENT, (byte)GameEventType.CARD_HIGHLIGHT)] = typeof(CardHighlight),
        [(Type.GAME_EVENT, (byte)GameEventType.DROP_CARD_CHANGE)] = typeof(DropCardChange),
        [(Type.GAME_EVENT, (byte)GameEventType.END_GAME)] = typeof(EndGame),
        [(Type.GAME_EVENT, (byte)GameEventType.CONNECTION_CHANGE)] = typeof(ConnectionChange),
        [(Type.GAME_EVENT, (byte)GameEventType.BLACK_CARD_CHANGE)] = typeof(BlackCardChange),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.ALL_GAMES_INFO)] = typeof(AllGamesInfo),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.JOIN_GAME)] = typeof(GameJoin),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.LEAVE_GAME)] = typeof(GameLeave),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.CREATE_GAME)] = typeof(GameCreate),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.PLAYER_LIST)] = typeof(PlayerList),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.GAME_STATE_CHANGE)] = typeof(GameStateChange),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.GAME_SETTING)] = typeof(GameSetting),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.GAME_SETTING_ONE)] = typeof(OneGameSetting),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.LOBBY_INFO)] = typeof(GameInfo),
        [(Type.LOBBY_EVENT, (byte)LobbyEventType.CUSTOM_INFO)] = typeof(CustomInfo),
        [(Type.CHAT_EVENT, (byte)ChatEventType.GLOBAL)] = typeof(ChatEvent),
        [(Type.CHAT_EVENT, (byte)ChatEventType.LOCAL)] = typeof(ChatEvent),
        [(Type.CHAT_EVENT, (byte)ChatEventType.LOG)] = typeof(LogEvent),
    };

    /// <summary>The step of ADD and SUB for each setting, as the client's panels use.</summary>
    static int Step(Settings s) => s >= Settings.CharTimer ? 5 : 1;

    readonly List<Player> players = new List<Player>();
    readonly List<Game> games = new List<Game>();
    readonly ConcurrentQueue<string> console = new ConcurrentQueue<string>();
    int guests, nextGameId = 1;
    NetManager server;

    static void Main(string[] args)
    {
        int port = 9050;
        int statsPort = 0;
        string data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--stats") statsPort = int.Parse(args[++i]);
            else if (args[i] == "--data") data = args[++i];
            else port = int.Parse(args[i]);
        }
        new Program().Run(port, statsPort > 0 ? statsPort : port + 1, data);
    }

    void Run(int port, int statsPort, string data)
    {
        server = new NetManager(this) { AutoRecycle = true };
        server.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, port);
        StartStats(statsPort, data);
        Console.WriteLine($"listening on 127.0.0.1:{port}, stats on http://127.0.0.1:{statsPort}/");
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) console.Enqueue(line); }) { IsBackground = true }.Start();
        while (true)
        {
            server.PollEvents();
            while (console.TryDequeue(out var line))
            {
                if (line.Trim() == "quit") { server.Stop(); return; }
                try { Command(line.Trim()); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
            Thread.Sleep(10);
        }
    }

    // ---------------- console ----------------

    void Command(string line)
    {
        if (line.Length == 0) return;
        if (line == "list")
        {
            foreach (var p in players) Console.WriteLine($"player {p.user.id} {p.user.name}" + (p.game != null ? $" in game {p.game.info.id}" : ""));
            foreach (var g in games) Console.WriteLine($"game {g.info.id} {g.info.name} {g.info.gameState} {g.players.Count}/{g.info.maxPlayers} owner {g.owner?.user.name}");
            return;
        }
        List<Player> to;
        string rest;
        if (line.StartsWith("all ")) { to = players.ToList(); rest = line.Substring(4); }
        else if (line.StartsWith("game "))
        {
            var parts = line.Split(' ', 3);
            to = games.FirstOrDefault(g => g.info.id == long.Parse(parts[1]))?.players.ToList() ?? throw new Exception("no game " + parts[1]);
            rest = parts[2];
        }
        else
        {
            var p = players.OrderByDescending(x => x.user.name.Length).FirstOrDefault(x => line.StartsWith(x.user.name + " ")) ?? throw new Exception("no player in: " + line);
            to = new List<Player> { p };
            rest = line.Substring(p.user.name.Length + 1);
        }
        var words = rest.Split(' ', 3);
        var type = Enum.Parse<Type>(words[0]);
        byte sub = (byte)(type == Type.GAME_EVENT ? (int)Enum.Parse<GameEventType>(words[1]) : type == Type.LOBBY_EVENT ? (int)Enum.Parse<LobbyEventType>(words[1]) : (int)Enum.Parse<ChatEventType>(words[1]));
        INetSerializable payload = null;
        if (Payloads.TryGetValue((type, sub), out var cls))
            payload = (INetSerializable)Fill(JsonSerializer.Deserialize(words.Length > 2 ? words[2] : "{}", cls, Json));
        foreach (var p in to) Send(p, type, sub, payload);
        Console.WriteLine($"sent {type} {words[1]} to {to.Count}");
    }

    /// <summary>
    /// Gives the parts that are written without a presence flag a value when the JSON left them
    /// out: lists become empty, users, characters, targets, moves and settings new.
    /// </summary>
    static object Fill(object o)
    {
        if (o == null || o is string || o.GetType().IsValueType) return o;
        if (o is System.Collections.IList list) { foreach (var item in list) Fill(item); return o; }
        foreach (var f in o.GetType().GetFields())
        {
            var value = f.GetValue(o);
            if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(f.FieldType);
            else if (value == null && new[] { typeof(UserInfo), typeof(Character), typeof(CardTarget), typeof(CardMove), typeof(GameSettings) }.Contains(f.FieldType)) value = Activator.CreateInstance(f.FieldType);
            f.SetValue(o, Fill(value));
        }
        return o;
    }

    // ---------------- network ----------------

    void Send(Player p, Type type, byte sub, INetSerializable payload)
    {
        var writer = new NetDataWriter();
        GameEvent.Serialize(writer, type, sub, payload);
        p.peer.Send(writer, DeliveryMethod.ReliableOrdered);
    }

    void Send(Player p, LobbyEventType sub, INetSerializable payload = null) => Send(p, Type.LOBBY_EVENT, (byte)sub, payload);

    void ToOthers(Game g, Player except, LobbyEventType sub, INetSerializable payload)
    {
        foreach (var p in g.players.Where(p => p != except)) Send(p, sub, payload);
    }

    public void OnConnectionRequest(ConnectionRequest request) => request.AcceptIfKey("BNJ");

    public void OnPeerConnected(NetPeer peer) => Console.WriteLine("connected " + peer.Address + ":" + peer.Port);

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo info)
    {
        var p = players.FirstOrDefault(x => x.peer == peer);
        if (p == null) return;
        Leave(p);
        players.Remove(p);
        Console.WriteLine("disconnected " + p.user.name);
    }

    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError) => Console.WriteLine("network error " + socketError);

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency) { }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType) { }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        var type = GameEvent.GetType(reader);
        var p = players.FirstOrDefault(x => x.peer == peer);
        if (type == Type.LOGIN_EVENT) { Login(peer, reader); return; }
        if (p == null) return;
        switch (type)
        {
            case Type.LOBBY_EVENT: Lobby(p, GameEvent.GetLobbyEventType(reader), reader); break;
            case Type.CHAT_EVENT: Chat(p, GameEvent.GetChatEventType(reader), reader); break;
            case Type.GAME_EVENT: GameEventFrom(p, GameEvent.GetGameEventType(reader), reader); break;
        }
    }

    void Login(NetPeer peer, NetDataReader reader)
    {
        var login = new LoginEvent();
        login.Deserialize(reader);
        if (login.protocol != Network.protocol)
        {
            var reason = new NetDataWriter();
            reason.Put("INVALID_PROTOCOL");
            peer.Disconnect(reason);
            Console.WriteLine("refused protocol " + login.protocol);
            return;
        }
        var user = new UserInfo { id = players.Count + guests + 1 };
        user.name = login.userId == "QUEST" ? "Guest " + ++guests : "User " + login.userId;
        var p = new Player { peer = peer, user = user };
        players.Add(p);
        Send(p, Type.LOGIN_EVENT, 255, new LoginRespondEvent { userInfo = user });
        Console.WriteLine("login " + user.name);
    }

    void Lobby(Player p, LobbyEventType sub, NetDataReader reader)
    {
        var g = p.game;
        switch (sub)
        {
            case LobbyEventType.ALL_GAMES_INFO:
                Send(p, sub, new AllGamesInfo(games.Select(x => x.info).ToList()));
                break;
            case LobbyEventType.CREATE_GAME:
                var create = Read<GameCreate>(reader);
                Leave(p);
                g = new Game
                {
                    pass = create.pass,
                    owner = p,
                    info = new GameInfo
                    {
                        id = nextGameId++, name = create.title, privateGame = !string.IsNullOrEmpty(create.pass), gameState = GameInfo.GameState.LOBBY,
                        maxPlayers = Math.Clamp(create.maxPlayers, 2, 7), players = new List<UserInfo>(), gameSettings = new GameSettings()
                    }
                };
                games.Add(g);
                Join(p, g);
                Send(p, LobbyEventType.JOIN_GAME, new GameJoin(g.info.id) { owner = true });
                Console.WriteLine($"{p.user.name} created game {g.info.id} {g.info.name}");
                break;
            case LobbyEventType.JOIN_GAME:
                var join = Read<GameJoin>(reader);
                g = games.FirstOrDefault(x => x.info.id == join.gameId);
                if (g != null && g.info.privateGame && join.pass != g.pass)
                    Send(p, LobbyEventType.CUSTOM_INFO, new CustomInfo { tag = "WRONG_PASSWORD" });
                else if (g == null || g.info.gameState != GameInfo.GameState.LOBBY || g.players.Count >= g.info.maxPlayers)
                    Send(p, LobbyEventType.CUSTOM_INFO, new CustomInfo { tag = "GAME_FULL" });
                else
                {
                    Leave(p);
                    Join(p, g);
                    Send(p, LobbyEventType.JOIN_GAME, new GameJoin(g.info.id));
                    ToOthers(g, p, LobbyEventType.PLAYER_LIST, new PlayerList(g.info.players));
                    Console.WriteLine($"{p.user.name} joined game {g.info.id}");
                }
                break;
            case LobbyEventType.LOBBY_INFO:
                if (g != null) Send(p, sub, g.info);
                break;
            case LobbyEventType.LEAVE_GAME:
                Leave(p);
                Send(p, sub);
                break;
            case LobbyEventType.GAME_SETTING_ONE:
                var one = Read<OneGameSetting>(reader);
                if (g == null || g.owner != p) break;
                Apply(g.info.gameSettings, one.settings, one.settingsOption, one.value);
                ToOthers(g, p, sub, one);
                break;
            case LobbyEventType.GAME_SETTING:
                var all = Read<GameSetting>(reader);
                if (g == null || g.owner != p) break;
                foreach (var s in all.settings) Apply(g.info.gameSettings, s.settings, SettingsOption.SET, s.value);
                ToOthers(g, p, sub, all);
                break;
            case LobbyEventType.GAME_SETTING_RESET:
                if (g == null || g.owner != p) break;
                g.info.gameSettings = new GameSettings();
                ToOthers(g, p, sub, null);
                break;
            case LobbyEventType.START_GAME:
                if (g == null || g.owner != p || g.players.Count < 2) break;
                g.info.gameState = GameInfo.GameState.GAME;
                ToOthers(g, null, LobbyEventType.GAME_STATE_CHANGE, new GameStateChange(GameInfo.GameState.GAME));
                Console.WriteLine($"game {g.info.id} started");
                break;
        }
    }

    static T Read<T>(NetDataReader reader) where T : INetSerializable, new()
    {
        var t = new T();
        t.Deserialize(reader);
        return t;
    }

    void Join(Player p, Game g)
    {
        p.game = g;
        g.players.Add(p);
        g.info.players.Add(p.user);
        g.info.playersCount = g.players.Count;
    }

    void Leave(Player p)
    {
        var g = p.game;
        if (g == null) return;
        p.game = null;
        g.players.Remove(p);
        g.info.players.Remove(p.user);
        g.info.playersCount = g.players.Count;
        if (g.players.Count == 0) { games.Remove(g); return; }
        if (g.owner == p) g.owner = g.players[0];
        ToOthers(g, null, LobbyEventType.PLAYER_LIST, new PlayerList(g.info.players));
    }

    static void Apply(GameSettings gs, Settings setting, SettingsOption option, int value)
    {
        var fields = typeof(GameSettings).GetFields().Where(f => !f.IsStatic).ToArray();
        if (setting == Settings.NONE) return;
        var field = fields[(int)setting - 1];
        int current = (int)field.GetValue(gs);
        int next = option == SettingsOption.ADD ? current + Step(setting) : option == SettingsOption.SUB ? current - Step(setting)
            : option == SettingsOption.RESET ? (int)field.GetValue(new GameSettings()) : option == SettingsOption.SET ? value : current;
        field.SetValue(gs, next);
    }

    void Chat(Player p, ChatEventType sub, NetDataReader reader)
    {
        var chat = Read<ChatEvent>(reader);
        chat.userInfo = p.user;
        var to = sub == ChatEventType.GLOBAL ? players : sub == ChatEventType.LOCAL && p.game != null ? p.game.players : new List<Player>();
        foreach (var x in to) Send(x, Type.CHAT_EVENT, (byte)sub, chat);
        Console.WriteLine($"chat {sub} {p.user.name}: {chat.message}");
    }

    void GameEventFrom(Player p, GameEventType sub, NetDataReader reader)
    {
        var cls = sub == GameEventType.PLAYER_SELECT ? typeof(PlayerSelect) : Payloads.GetValueOrDefault((Type.GAME_EVENT, (byte)sub));
        object payload = null;
        if (cls != null)
        {
            payload = Activator.CreateInstance(cls);
            ((INetSerializable)payload).Deserialize(reader);
        }
        Console.WriteLine(JsonSerializer.Serialize(new { from = p.user.name, type = sub.ToString(), data = payload }, Json));
        var g = p.game;
        if (sub == GameEventType.RESET_GAME && g != null && g.owner == p)
        {
            g.info.gameState = GameInfo.GameState.LOBBY;
            foreach (var x in g.players) Send(x, LobbyEventType.JOIN_GAME, new GameJoin(g.info.id) { owner = x == g.owner });
        }
    }

    // ---------------- stats web service ----------------

    /// <summary>
    /// The data file maps a player id to {"stats": {...}, "history": [...]}.
    /// </summary>
    static void StartStats(int port, string dataFile)
    {
        var data = dataFile != null ? JsonNode.Parse(File.ReadAllText(dataFile)).AsObject() : new JsonObject();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                var query = context.Request.QueryString;
                var player = data[query["id"] ?? ""];
                string body = null;
                if (player != null && context.Request.Url.AbsolutePath == "/api/gamestats.php")
                    body = player["stats"]?.ToJsonString();
                else if (player != null && context.Request.Url.AbsolutePath == "/api/gamehistory.php")
                {
                    var history = player["history"]?.AsArray() ?? new JsonArray();
                    int maxPage = Math.Max(0, (history.Count + 9) / 10 - 1);
                    int page = Math.Clamp(int.TryParse(query["page"], out int asked) ? asked : 0, 0, maxPage);
                    var result = new JsonArray(history.Skip(page * 10).Take(10).Select(h => h.DeepClone()).ToArray());
                    body = new JsonObject { ["page"] = page, ["maxpage"] = maxPage, ["result"] = result }.ToJsonString();
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                var bytes = Encoding.UTF8.GetBytes(body ?? "{\"error\":\"not found\"}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }
}
