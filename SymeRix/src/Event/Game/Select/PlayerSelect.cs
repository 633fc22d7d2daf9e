/*
 * Selects a player by a single long id, which reads as -1 when the data is missing.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Select 
{ 
    public class PlayerSelect : INetSerializable
    {
        public long playerId;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(playerId);
        }

        public void Deserialize(NetDataReader reader)
        {
            playerId = Utils.GetLong(reader, -1);
        }
    }
}
