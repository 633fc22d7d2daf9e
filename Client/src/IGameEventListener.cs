using LiteNetLib;

/// <summary>
/// The loaded scene's receiver of network events; ClientController hands each packet to the one
/// set with SetSceneEventListener.
/// </summary>
public interface IGameEventListener
{
    void OnConnect(NetPeer peer);
    void OnDisconnect(NetPeer peer, DisconnectInfo disconnectInfo);
    void OnLobbyReceive(NetPeer peer, NetPacketReader reader);
    void OnGameReceive(NetPeer peer, NetPacketReader reader);
    void OnAnyReceive(NetPeer peer, NetPacketReader reader);
}
