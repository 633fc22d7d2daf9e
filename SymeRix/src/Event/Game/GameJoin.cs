/*
 * Requests joining a game by long id, with a password and an owner flag. A missing id reads as -1
 * and a missing owner flag as false, so truncated data gives id -1 rather than 0.
 */
using System.Text;
using LiteNetLib.Utils;


namespace SymeRix.Event.Game
{
    public class GameJoin : INetSerializable
    {
        public long gameId;
        public string pass;
        public bool owner;

        public GameJoin()
        {

        }

        public GameJoin(long gameId)
        {
            this.gameId = gameId;
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(gameId);
            writer.Put(pass);
            writer.Put(owner);
        }

        public void Deserialize(NetDataReader reader)
        {
            gameId = Utils.GetLong(reader, -1);
            pass = Utils.GetString(reader);
            owner = Utils.GetBool(reader, false);
        }
    }
}
