/*
 * One player's end-of-game entry: an int id, a role byte and a dead flag, read back in the same
 * order. Missing bytes give id 0, role NONE and false.
 */
using LiteNetLib.Utils;


namespace SymeRix.Event.Game.Event 
{
    public class EndGamePlayerInfo : INetSerializable
    {
        public int playerId;
        public PlayerInfo.GameRoles role;
        public bool dead;



        public void Deserialize(NetDataReader reader)
        {
            playerId = Utils.GetInt(reader);
            role = (PlayerInfo.GameRoles)Utils.GetByte(reader);
            dead = Utils.GetBool(reader);
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(playerId);
            writer.Put((byte)role);
            writer.Put(dead);
        }
    }
}
