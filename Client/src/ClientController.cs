/*
 * Persistent network client that owns the LiteNetLib connection to the game server and polls it
 * each frame. Outgoing events are a type byte, an optional subtype byte and a serialized payload.
 * Incoming packets are routed by their leading type byte: chat goes to the ChatController on the
 * same object, and login, lobby and game events go to the scene listener set last. On disconnect
 * it records the reason and loads scene 0, whose ConnectScene reads disconnectInfo and
 * disconnectReeason.
 */
using System.Net;
using System.Net.Sockets;
using SymeRix;
using SymeRix.Event;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SymeRix.Event.GameEvent;

public class ClientController : MonoBehaviour, INetEventListener
{
    public DisconnectInfo? disconnectInfo = null;
    public string disconnectReeason = "";

    private string nick;
    public string Nick
    {
        get => nick; set
        {
            // An empty nick is replaced by "Quest".
            nick = value.Length > 0 ? value : "Quest";
        }
    }
    public long webPlayerId = -1;
    public long playerId = -1;
    public long currentGameId = -1;

    private bool firstTimeConnect = true;
    public bool FirstTimeConnect
    {
        get
        {
            // Reading this property consumes the flag: the first read returns true and every later
            // read returns false.
            if (firstTimeConnect)
            {
                firstTimeConnect = false;
                return true;
            }
            return false;
        }
    }
    public string ip;
    public int port;

    public bool currentGameOwner;

    NetDataWriter writer;
    NetManager client;
    NetPeer server;

    IGameEventListener sceneEventListener;

    static ClientController clientController;
    ChatController chatController;

    public void Awake()
    {
        // A duplicate destroys itself, so one client and its connection survive scene changes.
        if (ClientController.clientController != null)
        {
            Destroy(gameObject);
            return;
        }
        ClientController.clientController = this;

        DontDestroyOnLoad(gameObject);

        chatController = GetComponent<ChatController>();

        writer = new NetDataWriter();

        // AutoRecycle lets LiteNetLib recycle each packet reader once the receive callback
        // returns, so handlers must read the packet before returning.
        client = new NetManager(this) { AutoRecycle = true };
        nick = PlayerPrefs.GetString("nick", "Quest");
        // The inspector value of ip stays as the default when no ip has been saved.
        ip = PlayerPrefs.GetString("ip", ip);

        client.Start();
    }

    public static ClientController getClientController() => ClientController.clientController;

    public void Update()
    {
        if (client != null)
        {
            // LiteNetLib queues network events until PollEvents, so every listener callback runs
            // here on Unity's main thread.
            client.PollEvents();
        }
    }

    public void Connect() => client.Connect(ip, port, "BNJ");

    public void Send(Type type, byte seconderyType, INetSerializable serilalizableObject)
    {
        // A subtype of 255 means none, and then the byte is left out. A connected server peer is
        // required, because the packet goes straight to it, reliable and ordered.
        writer.Reset();
        writer.Put((byte)type);
        if (seconderyType != 255)
        {
            writer.Put(seconderyType);
        }

        if (serilalizableObject != null)
        {
            writer.Put(serilalizableObject);
        }
        server.Send(writer, DeliveryMethod.ReliableOrdered);
    }

    public void Send(Type type, INetSerializable serilalizableObject)
    {
        Send(type, 255, serilalizableObject);
    }

    public void Send(Type type, LobbyEventType lobbyType, INetSerializable serilalizableObject)
    {
        Send(type, (byte)lobbyType, serilalizableObject);
    }

    public void Send(Type type, GameEventType gameEventType, INetSerializable serilalizableObject)
    {
        Send(type, (byte)gameEventType, serilalizableObject);
    }

    public void Send(Type type, ChatEventType chatEventType, INetSerializable serilalizableObject)
    {
        Send(type, (byte)chatEventType, serilalizableObject);
    }

    public void Send(Type type, LobbyEventType lobbyType)
    {
        Send(type, (byte)lobbyType, null);
    }

    public void Send(Type type, GameEventType gameType)
    {
        Send(type, (byte)gameType, null);
    }

    public void SetSceneEventListener(IGameEventListener sceneEventListener) => this.sceneEventListener = sceneEventListener;

    #region INetEventListener

    public void OnConnectionRequest(ConnectionRequest request)
    {
        // The client accepts no incoming connections.
        request.Reject();
    }

    public void OnNetworkError(System.Net.IPEndPoint endPoint, System.Net.Sockets.SocketError socketError)
    {
        Debug.LogError($"{endPoint} ERROR {socketError}");
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }

    public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
    {
        Type type = (Type)reader.GetByte();
        switch (type)
        {
            case Type.LOBBY_EVENT:
                if (sceneEventListener != null)
                {
                    sceneEventListener.OnLobbyReceive(peer, reader);
                }
                break;
            case Type.GAME_EVENT:
                if (sceneEventListener != null)
                {
                    sceneEventListener.OnGameReceive(peer, reader);
                }
                break;
            case Type.CHAT_EVENT:
                // Chat packets reach the ChatController whatever scene is loaded; the other types
                // are dropped when no scene listener is set.
                ChatEventType chatEventType = GetChatEventType(reader);
                chatController.OnChatEvent(chatEventType, reader);
                break;
            case Type.LOGIN_EVENT:
                if (sceneEventListener != null)
                {
                    sceneEventListener.OnAnyReceive(peer, reader);
                }
                break;
            default:
                break;
        }
    }

    public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    public void OnPeerConnected(NetPeer peer)
    {
        // Only the first connected peer is kept as the server.
        if (server == null)
        {
            server = peer;
        }

        // Nick and ip are saved only once a connection succeeds.
        PlayerPrefs.SetString("nick", nick);
        PlayerPrefs.SetString("ip", ip);
        PlayerPrefs.Save();
        if (sceneEventListener != null)
        {
            sceneEventListener.OnConnect(peer);
        }
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        server = null;

        // The server's reason string is kept only for a remote close that carries extra data;
        // otherwise it is cleared.
        if (disconnectInfo.Reason == DisconnectReason.RemoteConnectionClose && disconnectInfo.AdditionalData != null)
        {
            disconnectReeason = SymeRix.Utils.GetString(disconnectInfo.AdditionalData);
        }
        else
        {
            disconnectReeason = "";
        }

        if (sceneEventListener != null)
        {
            sceneEventListener.OnDisconnect(peer, disconnectInfo);
        }
        this.disconnectInfo = disconnectInfo;

        // Scene 0 loads after the info is stored, so its start-up code can show why the connection
        // ended.
        SceneManager.LoadScene(0);
    }

    void OnApplicationQuit() {
        if (server != null)
        {
            server.Disconnect();
        }
        client.Stop();
    }

#endregion
}
