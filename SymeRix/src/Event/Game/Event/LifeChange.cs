/*
 * Reports a change to a player's life, written as an int sync id, a long player id and the int
 * change. Missing values read as 0.
 */
using LiteNetLib.Utils;

namespace SymeRix.Event.Game.Event 
{
    public class LifeChange : INetSerializable
    {
        public int syncId;
        public long playerId;
        public int lifeChange;

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(syncId);
            writer.Put(playerId);
            writer.Put(lifeChange);
        }

        public void Deserialize(NetDataReader reader)
        {
            syncId = Utils.GetInt(reader);
            playerId = Utils.GetLong(reader);
            lifeChange = Utils.GetInt(reader);
        }
    }
}
