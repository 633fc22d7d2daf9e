/*
 * A login request with a flag, a game code, a user id string and a protocol number, read back in
 * the order they are written.
 */
using System.Text;
using LiteNetLib.Utils;


namespace SymeRix.Event
{
    public class LoginEvent : INetSerializable
    {
        public bool quest;
        public string gameCode;
        public string userId;
        public int protocol;

        public void Deserialize(NetDataReader reader)
        {
            // Unlike most bools here, a missing flag reads as true.
            quest = Utils.GetBool(reader, true);
            gameCode = Utils.GetString(reader);
            userId = Utils.GetString(reader);
            // A missing protocol number reads as 0.
            protocol = Utils.GetInt(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(quest);
            writer.Put(gameCode);
            writer.Put(userId);
            writer.Put(protocol);
        }
    }
}
