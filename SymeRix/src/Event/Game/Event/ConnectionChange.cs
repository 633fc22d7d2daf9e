/*
 * Reports a connection state change for an int id, as the id followed by a bool. A missing bool
 * reads as false and a missing id as 0.
 */
using LiteNetLib.Utils;


namespace SymeRix.Event.Game.Event 
{
    public class ConnectionChange : INetSerializable
    {
        public int id;
        public bool connection;

        public void Deserialize(NetDataReader reader)
        {
            id = Utils.GetInt(reader);
            connection = Utils.GetBool(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(id);
            writer.Put(connection);
        }
    }
}
