/*
 * Asks for a new game with a title, a password and a player limit, written in that order. On read,
 * missing strings become empty and a missing limit becomes 0.
 */
using System.Text;
using LiteNetLib.Utils;


namespace SymeRix.Event.Game
{
    public class GameCreate : INetSerializable
    {
        public string title;
        public string pass;
        public int maxPlayers;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(title);
            writer.Put(pass);
            writer.Put(maxPlayers);
        }

        public void Deserialize(NetDataReader reader)
        {
            title = Utils.GetString(reader);
            pass = Utils.GetString(reader);
            maxPlayers = Utils.GetInt(reader);
        }   
    }
}
