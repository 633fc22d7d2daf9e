/*
 * Connection screen that connects to the server, logs in and then loads the menu. Start registers
 * it as the client's scene listener and shows why any earlier connection ended. It connects
 * automatically only on the first visit; later visits wait for the button. Once connected,
 * OnConnect sends a login built from command-line arguments, and the login reply sets the nick and
 * moves on.
 */
using System;
using SymeRix;
using SymeRix.Event;
using LiteNetLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConnectScene : MonoBehaviour, IGameEventListener
{
    public Text connectingText;
    public Text connectingAltText;
    
    public Button connectButton;

    public bool autoConnect = true;

    ClientController clientController;

    string serverIP;

    void Start()
    {
        clientController = ClientController.getClientController();
        clientController.SetSceneEventListener(this);

        if (clientController.disconnectInfo != null)
        {
            SetDisconnectInfo((DisconnectInfo)clientController.disconnectInfo, clientController.disconnectReeason);
        }

        // Linux players connect to the local machine; every other platform uses a fixed host name.
        if(Application.platform == RuntimePlatform.LinuxPlayer)
        {
            serverIP = "localhost";
        }else {
            serverIP = "bnjserver.example";
        }

        DiscordManager.getDiscordManager().ClearActivity();

        // FirstTimeConnect is read, and so consumed, only when autoConnect is true.
        if (autoConnect && clientController.FirstTimeConnect)
        {
            ConnectButton();
        }
    }

    void Update()
    {

    }

    public void ConnectButton()
    {
        connectButton.interactable = false;
        clientController.ip = serverIP;
        connectingText.text = LocalizationManager.instance.GetValue("UI","CONNECTING");
        clientController.Connect();
    }

    public void Reconnect()
    {
        // Unlike ConnectButton, this keeps the ip already set and shows a fixed, unlocalized
        // message.
        connectButton.interactable = false;
        connectingText.text = "Connecting...";
        clientController.Connect();
    }

    public void OnConnect(NetPeer peer)
    {
        var loginRequest = new LoginEvent { protocol = Network.protocol };

        string[] args = Environment.GetCommandLineArgs();

        // Each flag takes the argument after it: "-gamecode X -userid 42" gives gameCode X, userId
        // "42" and webPlayerId 42.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].Equals("-gamecode"))
            {
                loginRequest.gameCode = args[i + 1];
            }
            else if (args[i].Equals("-userid"))
            {
                loginRequest.userId = args[i + 1];
                clientController.webPlayerId = long.Parse(loginRequest.userId);
            }
        }

        // If either the game code or the user id is missing or empty, the user id becomes QUEST;
        // the game code and any parsed webPlayerId stay as they are.
        if(loginRequest.gameCode == null || loginRequest.gameCode.Length < 1 || loginRequest.userId == null || loginRequest.userId.Length < 1){
            loginRequest.userId = "QUEST";
        }

        clientController.Send(GameEvent.Type.LOGIN_EVENT, loginRequest);
        connectingText.text = "Logging in...";
    }

    void SetDisconnectInfo(DisconnectInfo disconnectInfo, string disconnectReason)
    {
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.RemoteConnectionClose:
                connectingText.text = LocalizationManager.instance.GetValue("UI","CONNECTION_CLOSED");
                // For a remote close, the reason string sent by the server is itself used as a UI
                // localization key.
                connectingAltText.text = LocalizationManager.instance.GetValue("UI",disconnectReason);
                break;
            case DisconnectReason.HostUnreachable:
                connectingText.text = LocalizationManager.instance.GetValue("UI","HOST_UNREACHABLE");
                break;
            case DisconnectReason.ConnectionRejected:
                connectingText.text = LocalizationManager.instance.GetValue("UI","CONNECTION_REJECTED");
                break;
            case DisconnectReason.InvalidProtocol:
                connectingText.text = LocalizationManager.instance.GetValue("UI","INVALID_PROTOCOL");
                break;
            case DisconnectReason.NetworkUnreachable:
                connectingText.text = LocalizationManager.instance.GetValue("UI","NETWORK_UNREACHABLE");
                break;
            case DisconnectReason.Timeout:
                connectingText.text = LocalizationManager.instance.GetValue("UI","TIMEOUT");
                break;
            case DisconnectReason.UnknownHost:
                connectingText.text = LocalizationManager.instance.GetValue("UI","UNKNOWN_HOST");
                break;
            default:
                connectingText.text = LocalizationManager.instance.GetValue("UI","CONNECTION_FAILED");
                break;
        }
    }

    public void OnDisconnect(NetPeer peer, DisconnectInfo disconnectInfo)
    {

    }

    /// <summary>
    /// The only LOGIN_EVENT message expected here is the login reply.
    /// </summary>
    public void OnAnyReceive(NetPeer peer, NetPacketReader reader)
    {
        LoginRespondEvent loginResult = new LoginRespondEvent();
        loginResult.Deserialize(reader);

        // The Nick setter turns an empty name into "Quest".
        clientController.Nick = loginResult.userInfo.name;
        SceneManager.LoadScene("MenuScene");
    }

    /// <summary>
    /// Game and lobby packets are not expected on this screen and are only logged.
    /// </summary>
    public void OnGameReceive(NetPeer peer, NetPacketReader reader)
    {
        Debug.Log("?");
    }

    public void OnLobbyReceive(NetPeer peer, NetPacketReader reader)
    {
        Debug.Log("?");
    }
}
